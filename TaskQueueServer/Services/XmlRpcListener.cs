/*
 * Hosts the XML-RPC server as an IService and keeps its readiness in a SafeBoolean flag.
 */
using TaskQueue.Utils;
using TaskQueue.Threads;
using TaskQueue.XmlRpc;
using TaskQueue.Common.Utils;



namespace TaskQueue.Services
{
    /// <summary>
    /// Creates XmlRpc Service for TaskQueueService
    /// </summary>
    public class XmlRpcListener : IService
    {
        XmlRpcServer server;

        private SafeBoolean isReady = new SafeBoolean( false );





        public XmlRpcListener()
        {
            server = new XmlRpcServer();
        }


        #region IService Members

        public void Start()
        {
            // The flag is set before the server starts, so ServiceReady is already true when
            // server.Start runs.
            ServiceReady = true;
            server.Start();
        }

        public void Stop()
        {
        }

        public bool ServiceReady
        {  
            get { return isReady; } set { isReady.Value = value; }
        }

        #endregion
    }
}
