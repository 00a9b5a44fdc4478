/*
 * TCP server that answers each incoming message with a new request handler, plus a static helper
 * that starts it on a separately run thread.
 */
using TaskQueue.Network.Tcp;
using System.Threading;

namespace TaskQueue.Requests
{
    public class TaskQueueRequestServer : TcpServer
    {
        public TaskQueueRequestServer(string hostName, int port)
            : base(hostName, port)
        {

        }

        public override IRequest CreateRequest(string message)
        {
            // The message is ignored, so every message gets the same kind of handler and no
            // handler is shared.
            return new TaskQueueRequestHandler();
        }
        public static TaskQueueRequestServer StartServer(string hostName, int port)
        {
            TaskQueueRequestServer server = new TaskQueueRequestServer(hostName, port);
            // Raised priority; the server is returned at once, without waiting for it to run.
            TaskQueue.Threads.ThreadRunner.RunAsync(server, ThreadPriority.AboveNormal);

            return server;
        }
    }
}
