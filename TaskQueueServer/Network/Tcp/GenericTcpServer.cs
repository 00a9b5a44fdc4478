/*
 * Runs a TCP server on one host and port that answers each connection with a single request and
 * response. Start binds the listener and blocks in an accept loop, handing each accepted client to
 * a background RequestHandler, which reads the whole request as UTF-8 and passes it to the request
 * object that the subclass's CreateRequest returns. The string that request produces is written
 * back before the connection is closed. Stop clears the IsRunning flag and then connects to the
 * listener itself, so the blocked accept returns and the loop can end. XmlRequestHandler
 * separately parses a message into an XmlDocument.
 */
namespace TaskQueue.Network.Tcp {

    using System;
	using System.Net;
	using System.Net.Sockets;

	public class XmlRequestHandler : IRequest<string,System.Xml.XmlDocument> {

		#region IRequest<string,System.Xml.XmlDocument> メンバ

		/// <summary>
		/// Setting XmlResolver to null stops LoadXml from fetching external resources. Any parse
		/// failure yields null instead of an exception, so callers must check the result for null.
		/// </summary>
		public System.Xml.XmlDocument Process(string message) {
			System.Xml.XmlDocument result = new System.Xml.XmlDocument();
			result.XmlResolver = null;
			try {
				result.LoadXml(message);
			}
			catch {
				result = null;
			}
			return result;
		}

		#endregion
	}

	public abstract class GenericTcpServer : IRequestFactory, IFactory<IRequest> {

		/// <summary>
		/// Called once per connection with the decoded request body, including the
		/// four-NUL-character body that Stop's wake-up connection produces.
		/// </summary>
		public abstract IRequest CreateRequest(string message);
        
		#region class RequestHandler

		/// <summary>
		/// Runs one accepted connection on a background thread. Process closes the client even when
		/// ProcessRequest throws, and Run logs that exception so it does not escape the thread.
		/// </summary>
		private class RequestHandler : Threads.IRunnable {
			private GenericTcpServer server;
			private TcpClient client;
			public RequestHandler(GenericTcpServer server, TcpClient client) {
				this.server = server;
				this.client = client;
			}

			#region IRunnable メンバ

			public void Run() {
				try {
					this.Process();
				}
				catch (Exception e) {
                    TaskQueue.Common.Utils.TraceLog.WriteError(-1, (int)TaskQueue.Core.Verbose.V1, "RequestHandler", string.Format("Process fails: {0}", e.Message));
                }
            }

			private void Process() {
				try {
					using (NetworkStream stream = client.GetStream()) {
						server.ProcessRequest(stream);
					}
				}
				finally {
					client.Close();
				}
			}

			#endregion
		}
		#endregion

		#region Operation Control
		private string hostName = "localhost";
		private int port = 54321;
		public GenericTcpServer(string hostName, int port) {
			this.hostName = hostName;
			this.port = port;
		}

		/// <summary>
		/// Read by the accept loop on the Start thread and written by Stop from another thread.
		/// </summary>
		private Common.Utils.SafeBoolean isRunning = new Common.Utils.SafeBoolean(false);
		public bool IsRunning {
			get {
				return this.isRunning.Value;
			}
			set {
				this.isRunning.Value = value;
			}
		}

		/// <summary>
		/// Clears IsRunning, then connects to its own listener and sends four zero bytes, so the
		/// blocked AcceptTcpClient returns and the accept loop ends.
		/// </summary>
		public void Stop() {
			try {
				if (!this.IsRunning) return;
				this.IsRunning = false;

				// The accept loop still dispatches this connection to a RequestHandler before it
				// sees IsRunning false and exits.
				TcpClient requestClient = new TcpClient(this.hostName, this.port);

				using (NetworkStream stream = requestClient.GetStream()) {
					byte[] bytes = new byte[4];
					stream.Write(bytes, 0, bytes.Length);
					stream.Flush();
					stream.Close();
				}
				requestClient.Close();
			}
			catch {
			}
		}

		public void Start() {
			TcpListener tcpListener = null;
			try {
				System.Net.IPAddress ipAddress = System.Net.IPAddress.Loopback;

				if (!this.hostName.Equals("localhost")) {
					System.Net.IPHostEntry hostEntry = System.Net.Dns.GetHostEntry(this.hostName);
					ipAddress= hostEntry.AddressList[0];
				}

                tcpListener = new TcpListener(ipAddress, this.port);
				tcpListener.Start();
				this.IsRunning = true;
				while (this.IsRunning) {
					try {
						// Blocks until a client connects. A failed accept is logged and the loop
						// tries again.
						TcpClient client = tcpListener.AcceptTcpClient();
						Threads.ThreadRunner.RunAsync(new RequestHandler(this, client));
					}
					catch {
                        TaskQueue.Common.Utils.TraceLog.WriteCritical(-1, 1, "TcpServer", "AcceptTcpClient fails");
                    }
                }
			}
			catch {
                TaskQueue.Common.Utils.TraceLog.WriteCritical(-1, 1, "TcpServer", "TcpListener Bind Error");
            }
			finally {
				// However Start ends, the port is given back.
				if (tcpListener != null) tcpListener.Stop();
			}
		}
		#endregion

		#region Process request
		/// <summary>
		/// If CreateRequest or Process throws, the exception message becomes the response text. A
		/// stream that cannot be read gets no response at all.
		/// </summary>
		private void ProcessRequest(NetworkStream stream) {
			if (stream.CanRead) {
				string body = ReadUtf8Message(stream);
                string responseMessage = string.Empty;

				try {
					IRequest irequest = this.CreateRequest(body);
					responseMessage = irequest.Process(body);
				}
                catch (System.Exception e)
                { responseMessage = e.Message; }

				if (stream.CanWrite) {
					byte[] bytes = System.Text.Encoding.UTF8.GetBytes(responseMessage);
					stream.Write(bytes, 0, bytes.Length);
				}
			}
		}
        #endregion

        private static string ReadUtf8Message(NetworkStream stream){
            byte[] bytes = ReadAllBytes(stream);

            return System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        }
        /// <summary>
        /// The first Read blocks until data arrives. Further 1024-byte chunks are read only while
        /// bytes are already buffered, so the message ends at the first moment the buffer is empty.
        /// For example, 2500 buffered bytes arrive as 1024, 1024 and 452. Any read error gives an
        /// empty array, which becomes an empty request string.
        /// </summary>
        private static byte[] ReadAllBytes(NetworkStream stream){
            byte[] bytes = new byte[1024];
            int count = 0;

            try
            {
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                {

                    do
                    {
                        count = stream.Read(bytes, 0, bytes.Length);
                        ms.Write(bytes, 0, count);
                    } while (stream.DataAvailable);

                    ms.Close();
                    bytes = ms.ToArray();
                }
            }
            catch { bytes = new byte[0]; }

            return bytes;
        }

		public void Dispose() {
			this.Stop();
		}
	}
}
