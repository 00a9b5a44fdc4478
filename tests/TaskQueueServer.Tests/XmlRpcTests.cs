/*
 * Posts hand-written XML-RPC methodCall bodies over HTTP to the server's RpcService endpoint and
 * checks that they reach RpcService's static TaskProgress and TaskKeepProgressing delegates. The
 * test swaps in recording lambdas and puts the previous delegates back in finally, because the
 * statics are shared with every other test in the "Server" collection.
 */
using System.Net;
using System.Xml;
using TaskQueue.XmlRpc;
using Xunit;

namespace TaskQueue.Tests
{
    /// <summary>The XML-RPC port as the plugin host calls it.</summary>
    [Collection("Server")]
    public class XmlRpcTests
    {
        /// <summary>
        /// Builds the envelope by plain concatenation, so method and parameters must already be
        /// valid XML fragments. The reply is parsed with LoadXml, which throws if the body is not
        /// XML.
        /// </summary>
        static XmlDocument Call(string method, string parameters)
        {
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "text/xml";
                var reply = new XmlDocument();
                reply.LoadXml(client.UploadString("http://127.0.0.1:7999/RpcService",
                    "<?xml version=\"1.0\"?><methodCall><methodName>" + method + "</methodName><params>" + parameters + "</params></methodCall>"));
                return reply;
            }
        }

        [Fact]
        public void CallsReachThePublishedServiceByTheirXmlRpcNames()
        {
            ProgressEvent progress = RpcService.TaskProgress;
            KeepProcessEvent keep = RpcService.TaskKeepProgressing;
            string reported = null;
            double value = 0;
            try
            {
                RpcService.TaskProgress = (id, p) => { reported = id; value = p; };
                // Answers false only for the id "stop", so the two calls below can be told apart
                // by the returned boolean.
                RpcService.TaskKeepProgressing = id => id != "stop";

                Call("TaskQueue.Progress.TaskProgress", "<param><value><string>job-1</string></value></param><param><value><double>0.25</double></value></param>");
                Assert.Equal("job-1", reported);
                Assert.Equal(0.25, value);

                // A value with no type element is an XML-RPC string, so "go" arrives the same as a
                // string-typed one, and true comes back as "1".
                Assert.Equal("1", Call("TaskQueue.Progress.KeepProgressing", "<param><value>go</value></param>").SelectSingleNode("//boolean").InnerText);
                Assert.Equal("0", Call("TaskQueue.Progress.KeepProgressing", "<param><value><string>stop</string></value></param>").SelectSingleNode("//boolean").InnerText);
                // An unknown method and a TaskProgress call missing its double are both expected
                // to come back as a fault element in the response, not as an HTTP error, which
                // UploadString would throw.
                Assert.NotNull(Call("TaskQueue.Progress.Unknown", "").SelectSingleNode("/methodResponse/fault"));
                Assert.NotNull(Call("TaskQueue.Progress.TaskProgress", "<param><value><string>job-1</string></value></param>").SelectSingleNode("/methodResponse/fault"));
            }
            finally
            {
                RpcService.TaskProgress = progress;
                RpcService.TaskKeepProgressing = keep;
            }
        }
    }
}
