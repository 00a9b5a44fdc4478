using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using TaskQueue.Bouncer;
using Xunit;

namespace TaskQueue.Monitor.Tests
{
    /// <summary>The monitor's HTTP server as a browser meets it, serving files of its document root.</summary>
    public class HttpTests
    {
        static readonly string DocRoot = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "tq-http-" + Guid.NewGuid().ToString("N"))).FullName;
        static readonly int Port = 8011;

        static HttpTests()
        {
            File.WriteAllText(Path.Combine(DocRoot, "a  b.txt"), "two spaces");
            // 8 << 20 bytes is 8 MiB, so the reply is still being sent after the reset test has
            // read only 16 bytes.
            File.WriteAllBytes(Path.Combine(DocRoot, "large.dcm"), new byte[8 << 20]);
            Directory.CreateDirectory(Path.Combine(DocRoot, "sub"));
            HttpServer.ServerStart("127.0.0.1", Port, DocRoot);
        }

        /// <summary>Sends the request as it is and reads until the server closes the connection.</summary>
        static string Get(string request)
        {
            // Up to 20 socket failures are retried 100 ms apart while the server comes up; the
            // exception filter lets the 21st failure reach the test.
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    using (var client = new TcpClient("127.0.0.1", Port))
                    using (NetworkStream stream = client.GetStream())
                    {
                        client.ReceiveTimeout = 5000;
                        byte[] bytes = Encoding.ASCII.GetBytes(request);
                        stream.Write(bytes, 0, bytes.Length);
                        return new StreamReader(stream).ReadToEnd();
                    }
                }
                catch (SocketException) when (attempt < 20)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
        }

        [Fact]
        public void AFileNamedWithAdjacentEscapesIsServed()
        {
            // %20%20 must decode to two spaces side by side to match the file "a  b.txt".
            string reply = Get("GET /a%20%20b.txt HTTP/1.0\r\n\r\n");

            Assert.StartsWith("HTTP/1.0 200 OK", reply);
            Assert.EndsWith("two spaces", reply);
        }

        [Fact]
        public void AFolderOrAClientThatResetsItsConnectionLeavesTheServerRunning()
        {
            Assert.StartsWith("HTTP/1.0 403", Get("GET /sub HTTP/1.0\r\n\r\n"));

            using (var client = new TcpClient("127.0.0.1", Port))
            {
                byte[] bytes = Encoding.ASCII.GetBytes("GET /large.dcm HTTP/1.0\r\n\r\n");
                client.GetStream().Write(bytes, 0, bytes.Length);
                client.GetStream().Read(new byte[16], 0, 16);
                // A linger of zero seconds makes closing the socket send a reset instead of a
                // normal close, while the server is still writing the large file.
                client.LingerState = new LingerOption(true, 0);
            }
            // Gives the server time to meet the reset before the next request checks that it still
            // answers.
            System.Threading.Thread.Sleep(500);

            Assert.StartsWith("HTTP/1.0 200 OK", Get("GET /a%20%20b.txt HTTP/1.0\r\n\r\n"));
        }

        [Fact]
        public void ABadHeaderGetsOneAnswerAndTheConnectionCloses()
        {
            string reply = Get("GET /a%20%20b.txt HTTP/1.0\r\nNoColon\r\nHost: localhost\r\n\r\n");

            Assert.StartsWith("HTTP/1.0 400", reply);
            Assert.Equal(1, reply.Split(new[] { "HTTP/1.0 " }, StringSplitOptions.None).Length - 2);
        }
    }
}
