/***********************************************************************************/
/* RpcService class is a remotable class that is publish by the XmlRpcServer class */
/* This class is just a way to interface with the methods of the TaskQueue.Runner */
/***********************************************************************************/
// For XmlRPc
using System;

using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Collections;
using System.Runtime.Remoting;
using CookComputing.XmlRpc;
using System.Net;

namespace TaskQueue.XmlRpc
{
    public interface IRpcProgress
    {
        [XmlRpcMethod("TaskQueue.Progress.TaskProgress")]
        void Progress(string taskId, double progress);
    }
    public interface IRpcKeepProcessing
    {
        [XmlRpcMethod("TaskQueue.Progress.KeepProgressing")]
        bool KeepProcessing(string taskId);
    }
    public interface IRpcStatus
    {
        [XmlRpcMethod("TaskQueue.Progress.SendStatus")]
        void SendStatus(string taskId, int status);
    }
    public interface IRpcLog
    {
        [XmlRpcMethod("TaskQueue.Progress.SendLog")]
        void SendLog(string taskId, int level, string message);
    }

    public delegate void ProgressEvent(string taskId, double progress);
    public delegate bool KeepProcessEvent(string taskId);
    public delegate void SendStatusEvent(string taskId, int status);
    public delegate void SendLogEvent(string taskId, int level, string message);


    /// <summary>
    /// represents the remotable object
    /// because the object has no state, several RpcService instances may be created
    /// </summary>
    public class RpcService : MarshalByRefObject, IRpcProgress, IRpcKeepProcessing, IRpcStatus, IRpcLog
    {
        // must be static as Progress delegate is static
        static object locker = new object();

        // that event is only provided by the tasks controler
        public static ProgressEvent TaskProgress;
        /// <summary>
        /// Handlers are static so that every instance, including the one remoting creates, forwards
        /// to the same targets.
        /// </summary>
        public static KeepProcessEvent TaskKeepProgressing;
        public static SendStatusEvent TaskSendStatus;
        public static SendLogEvent TaskSendLog;


        public RpcService()
        {
        }

        /// <summary>
        /// this method is called by xml rpc too
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="progress"></param>

        public void Progress(string taskId, double progress)
        {
            // Handler exceptions are swallowed so a failure never reaches the caller over XML-RPC.
            lock (locker)
            {
                try
                {
                    if (TaskProgress != null)
                        TaskProgress(taskId, progress);
                }
                catch
                {}
            }
        }
        public bool KeepProcessing(string taskId)
        {
            lock (locker)
            {
                try
                {
                    if (TaskKeepProgressing != null)
                        return TaskKeepProgressing(taskId);
                }
                catch
                { }
            }

            // With no handler, or a handler that throws, the plugin is told to keep processing.
            return true;
        }

        public void SendStatus(string taskId, int status)
        {
            lock (locker)
            {
                try
                {
                    if (TaskSendStatus != null)
                        TaskSendStatus(taskId, status);
                }
                catch
                { }
            }
        }
        public void SendLog(string taskId, int level, string message)
        {
            lock (locker)
            {
                try
                {
                    if (TaskSendLog != null)
                        TaskSendLog(taskId, level, message);
                }
                catch
                { }
            }

        }
    }

    /// <summary>
    /// XmlRpc class, can be started by XmlRpcServer.Start
    /// it publishes the RpcService class.
    /// Thus any *registered* instance may connect to RpcService 
    /// </summary>
	public class XmlRpcServer : RpcService,TaskQueue.Threads.IRunnable
	{
        /// <summary>
        /// Bound to loopback only, so only local processes can call the endpoint.
        /// </summary>
        public static readonly IPAddress Host = IPAddress.Loopback;
        public static readonly int Port = 7999;
        public static readonly string ServiceName = "RpcService";

        // publish the class
        public void Run()
        {
            Console.Error.WriteLine("XmlRpcServer.Run");
            RpcService srv = new RpcService();

            IDictionary props = new Hashtable();
            props["name"] = "TaskQueue.Progress.Server.Channel";
            props["bindTo"] = Host.ToString();
            props["port"] = Port;

            // The XML-RPC formatter turns HTTP calls into calls on the registered service type.
            HttpChannel channel = new HttpChannel(props, null,
                new XmlRpcServerFormatterSinkProvider());
            
            
            ChannelServices.RegisterChannel( channel , false );
            // Singleton mode makes remoting serve all calls from one XmlRpcServer instance; the
            // RpcService created above is not what is published.
            RemotingConfiguration.RegisterWellKnownServiceType(
                typeof(XmlRpcServer),
                ServiceName,
                WellKnownObjectMode.Singleton);
        }

        public void Start()
        {
            this.Run();
        }
    }

}
