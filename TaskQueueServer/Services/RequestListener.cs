using TaskQueue.Network.Tcp;
using TaskQueue.Requests;
using TaskQueue.Common.Utils;

namespace TaskQueue.Services
{
    public class RequestListener : IService
    {
        TaskQueueRequestServer server;

        /// <summary>
        /// With no arguments it listens on localhost port 54321, so only local clients can connect.
        /// </summary>
        public RequestListener() : this("localhost", 54321)
        {
        }

        public RequestListener(string hostName, ushort port)
        {
            server = new TaskQueueRequestServer(hostName, port);
        }


        #region IService Membres

        /// <summary>
        /// ServiceReady is set before the server starts, as Start blocks while it listens; it reads
        /// true only while the server listens.
        /// </summary>
        public void Start()
        {
            this.ServiceReady = true;
            server.Start();
        }

        public void Stop()
        {
            server.Stop();
            this.ServiceReady = false;
        }

        SafeBoolean isReady = new SafeBoolean(false);
        public bool ServiceReady
        {
            get { return isReady && server.IsRunning; }
            set { isReady.Value = value; }
        }

        #endregion
    }
}
