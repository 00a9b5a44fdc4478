/*
 * Carries a protocol string and a message string as event data; both are set by the constructor
 * and are read-only afterwards.
 */
namespace TaskQueue.Network.Udp {
    using System;

    public class DataReceivedArgs : EventArgs
    {
        private string proto = string.Empty;
        private string message = string.Empty;
        public DataReceivedArgs(string proto, string message) {
            this.proto = proto;
            this.message = message;
        }

        public string Proto { get { return this.proto; } }
        public string Message { get { return this.message; } }
    }
}
