// Stand-in for CookComputing.XmlRpc (XML-RPC.NET), which no package registry serves.
// Only what RpcService.cs uses: XmlRpcMethodAttribute, and XmlRpcServerFormatterSinkProvider, the
// server formatter sink of a remoting HttpChannel. The sink decodes an XML-RPC methodCall, calls the
// method of the published type whose [XmlRpcMethod] name matches, and encodes its return value
// (or a fault) as a methodResponse. Values: int/i4, boolean, string, double; a void method answers
// an empty string.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Xml;

namespace CookComputing.XmlRpc
{
    [AttributeUsage(AttributeTargets.Method)]
    public class XmlRpcMethodAttribute : Attribute
    {
        public XmlRpcMethodAttribute(string method) { Method = method; }
        public string Method { get; private set; }
    }

    public class XmlRpcServerFormatterSinkProvider : IServerFormatterSinkProvider
    {
        public IServerChannelSinkProvider Next { get; set; }

        public IServerChannelSink CreateSink(IChannelReceiver channel)
        {
            return new XmlRpcServerFormatterSink(Next == null ? null : Next.CreateSink(channel));
        }

        public void GetChannelData(IChannelDataStore channelData) { }
    }

    public class XmlRpcServerFormatterSink : IServerChannelSink
    {
        public XmlRpcServerFormatterSink(IServerChannelSink next) { NextChannelSink = next; }

        public IServerChannelSink NextChannelSink { get; private set; }

        public IDictionary Properties { get { return null; } }

        public ServerProcessing ProcessMessage(IServerChannelSinkStack sinkStack, IMessage requestMsg,
            ITransportHeaders requestHeaders, Stream requestStream, out IMessage responseMsg,
            out ITransportHeaders responseHeaders, out Stream responseStream)
        {
            string uri = ((string)requestHeaders["__RequestUri"]).TrimStart('/');
            string response;
            try
            {
                Type type = RemotingServices.GetServerTypeForUri(uri);
                if (type == null) throw new RemotingException("No service published at " + uri);
                var doc = new XmlDocument();
                doc.Load(requestStream);
                string name = doc.SelectSingleNode("/methodCall/methodName").InnerText.Trim();
                MethodInfo method = FindMethod(type, name);
                ParameterInfo[] parameters = method.GetParameters();
                XmlNodeList values = doc.SelectNodes("/methodCall/params/param/value");
                if (values.Count != parameters.Length)
                    throw new ArgumentException(name + " takes " + parameters.Length + " parameters");
                var args = new object[parameters.Length];
                for (int i = 0; i < args.Length; i++)
                    args[i] = Convert.ChangeType(Decode((XmlElement)values[i]), parameters[i].ParameterType, CultureInfo.InvariantCulture);

                var call = new MethodCall(new[] {
                    new Header("__Uri", "/" + uri),
                    new Header("__MethodName", method.Name),
                    new Header("__MethodSignature", parameters.Select(p => p.ParameterType).ToArray()),
                    new Header("__TypeName", type.AssemblyQualifiedName),
                    new Header("__Args", args) });
                sinkStack.Push(this, null);
                NextChannelSink.ProcessMessage(sinkStack, call, requestHeaders, null,
                    out responseMsg, out responseHeaders, out responseStream);
                sinkStack.Pop(this);
                var ret = (IMethodReturnMessage)responseMsg;
                if (ret.Exception != null) throw ret.Exception;
                response = "<params><param>" + Encode(ret.ReturnValue) + "</param></params>";
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                response = "<fault><value><struct><member><name>faultCode</name><value><int>0</int></value></member>"
                    + "<member><name>faultString</name>" + Encode(e.Message) + "</member></struct></value></fault>";
            }
            responseMsg = null;
            responseHeaders = new TransportHeaders();
            responseHeaders["Content-Type"] = "text/xml";
            responseStream = new MemoryStream(new UTF8Encoding(false).GetBytes(
                "<?xml version=\"1.0\"?><methodResponse>" + response + "</methodResponse>"));
            return ServerProcessing.Complete;
        }

        /// <summary>The method implementing the interface method marked with this XML-RPC name.</summary>
        static MethodInfo FindMethod(Type type, string name)
        {
            // Only interface methods are searched, so [XmlRpcMethod] on a method declared only by
            // the class is not found, whereas XML-RPC.NET also maps marked class methods.
            foreach (Type face in type.GetInterfaces())
            {
                InterfaceMapping map = type.GetInterfaceMap(face);
                for (int i = 0; i < map.InterfaceMethods.Length; i++)
                {
                    var attribute = (XmlRpcMethodAttribute)Attribute.GetCustomAttribute(map.InterfaceMethods[i], typeof(XmlRpcMethodAttribute));
                    if (attribute != null && attribute.Method == name) return map.TargetMethods[i];
                }
            }
            throw new MissingMethodException("Unknown XML-RPC method " + name);
        }

        /// <summary>Decodes one &lt;value&gt;: a value with no type element is a string.</summary>
        public static object Decode(XmlElement value)
        {
            var typed = value.ChildNodes.OfType<XmlElement>().FirstOrDefault();
            if (typed == null) return value.InnerText;
            switch (typed.Name)
            {
                case "int":
                case "i4": return int.Parse(typed.InnerText.Trim(), CultureInfo.InvariantCulture);
                case "boolean": return typed.InnerText.Trim() == "1";
                case "double": return double.Parse(typed.InnerText.Trim(), CultureInfo.InvariantCulture);
                case "string": return typed.InnerText;
                // Array, struct, dateTime.iso8601 and base64 values throw NotSupportedException
                // here; XML-RPC.NET decodes them.
                default: throw new NotSupportedException("XML-RPC type " + typed.Name);
            }
        }

        /// <summary>Encodes a return value as one &lt;value&gt;.</summary>
        public static string Encode(object value)
        {
            string text;
            // Only bool, int and double get typed tags. Arrays, DateTime and other types become a
            // string from ToString, where XML-RPC.NET gives arrays, dates and structs their own
            // XML-RPC types.
            if (value is bool) text = "<boolean>" + ((bool)value ? "1" : "0") + "</boolean>";
            else if (value is int) text = "<int>" + value + "</int>";
            else if (value is double) text = "<double>" + ((double)value).ToString("R", CultureInfo.InvariantCulture) + "</double>";
            else text = "<string>" + System.Security.SecurityElement.Escape(value == null ? "" : value.ToString()) + "</string>";
            return "<value>" + text + "</value>";
        }

        public void AsyncProcessResponse(IServerResponseChannelSinkStack sinkStack, object state, IMessage msg,
            ITransportHeaders headers, Stream stream)
        {
            throw new NotSupportedException();
        }

        public Stream GetResponseStream(IServerResponseChannelSinkStack sinkStack, object state, IMessage msg,
            ITransportHeaders headers)
        {
            return null;
        }
    }
}
