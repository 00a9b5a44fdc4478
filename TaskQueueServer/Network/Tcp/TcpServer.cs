/*
 * Adapts the base TCP server to the runnable and disposable contracts, so running it starts the
 * server and disposing it stops it.
 */
using System;
using System.Net.Sockets;

using TaskQueue.Common;
using TaskQueue.Threads;

namespace TaskQueue.Network.Tcp
{
    public abstract class TcpServer : GenericTcpServer, IRunnable, IDisposable
    {
        public TcpServer(string hostName, int port) : base(hostName, port) { }

        #region IRunnable Members

        public void Run()
        {
            Start();
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Explicit implementation, so Stop is reached only through an IDisposable reference, as in
        /// a using block.
        /// </summary>
        void IDisposable.Dispose()
        {
            Stop();
        }

        #endregion
    }
}
