/*
 * Controls the task queue service as a process-wide singleton. It lazily creates its storage,
 * request and XML-RPC listeners and queue controller, and runs the listeners and the controller as
 * two ServicesRunner groups. Start starts the storage, launches both groups on threads and waits
 * until both are ready. Stop stops the groups, waits until they stop reporting ready, disposes
 * them and clears the components, so a later Start builds new ones. Suspend and Resume affect only
 * the controller group.
 */
using System;



using TaskQueue.Utils;



using TaskQueue.Threads;
using TaskQueue.Common.Utils;
using TaskQueue.Core;
using TaskQueue.Services;



namespace TaskQueue
{
    /// <summary>
    /// Background Controller of TaskQueue Service.
    /// </summary>
    public class TaskQueueService : IService, IResumable, IDisposable
    {
        private ServicesRunner services;
        private ServicesRunner serviceResumables;

        private static TaskQueueService instance;

        /// <summary>
        /// Each read builds a new array through the lazy getters, which create a component the
        /// first time it is accessed.
        /// </summary>
        private IService[] Services { get { return new IService[] { RequestListener, XmlRpcListener }; } }

        private IService[] ResumableServices { get { return new IService[] { QueueController }; } }

        private RequestListener requestListener;
        private XmlRpcListener xmlRpcListener;
        private TaskQueueStorage requestStorage;
        private TaskQueueController queueController;


        public static TaskQueueService Singleton
        {
            get { return instance; }
        }

        private object taskQueueSyncRoot = new object();
        private object servicesSyncRoot = new object();

        #region Constructors

        public TaskQueueService()
        {
            if( instance == null )
            {
                // Only the first instance becomes the Singleton. This must happen before
                // InitCudaCapacity, which writes its result through Singleton.PluginsReady.
                instance = this;
            }

            CheckVolumizerConf.InitCudaCapacity();
        }

        #endregion

        // ==========================================================
        // Properties
        // ==========================================================

        public XmlRpcListener XmlRpcListener
        {
            // Creation happens under taskQueueSyncRoot, so concurrent first reads get the same
            // instance.
            get { lock( taskQueueSyncRoot ) xmlRpcListener = xmlRpcListener ?? new XmlRpcListener(); return xmlRpcListener; }
        }

        public RequestListener RequestListener
        {
            get { lock( taskQueueSyncRoot ) requestListener = requestListener ?? new RequestListener(); return requestListener; }
        }

        public TaskQueueStorage RequestStorage
        {
            get { lock( taskQueueSyncRoot ) requestStorage = requestStorage ?? new TaskQueueStorage(); return requestStorage; }
        }

        public TaskQueueController QueueController
        {
            get { lock( taskQueueSyncRoot ) queueController = queueController ?? new TaskQueueController(); return queueController; }
        }

        private SafeBoolean pluginsReady = new SafeBoolean( false );
        public bool PluginsReady
        {
            get { return pluginsReady; }
            set { pluginsReady.Value = value; }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Stop();

            lock( servicesSyncRoot )
            {
                if( services != null ) services.Dispose();
                services = null;
            }
        }

        #endregion

        #region IService Members

        public void Start()
        {
            // Storage starts first, outside the lock, before either runner group is launched.
            RequestStorage.Start();

            lock( servicesSyncRoot )
            {
                services = new ServicesRunner( Services );
                serviceResumables = new ServicesRunner( ResumableServices );

                ThreadRunner.RunAsync( services );
                ThreadRunner.RunAsync( serviceResumables );
                // The poll runs while servicesSyncRoot is held, so a concurrent Stop or Dispose
                // waits until both groups report ready.
                while( !ServiceReady )
                {
                    ThreadHandler.Yield( 100 );
                }
            }
            
            TraceLog.WriteInformation( (int)MessageId.ServiceStart, (int)Verbose.V0, "TaskQueueService", "TaskQueueService Started" );
        }

        public void Stop()
        {
            // Returns early when Start has not run or Stop has already run, because services is
            // null in both cases.
            if ( services == null ) return;

            lock( servicesSyncRoot )
            {
                // The listener group is stopped before the queue controller group.
                services.Stop();
                serviceResumables.Stop();

                // Waits until at least one group reports not ready, then disposes. Disposing stops
                // each service again through its runner.
                while( ServiceReady )
                {
                    ThreadHandler.Yield( 100 );
                }

                services.Dispose();
                services = null;
                serviceResumables.Dispose();
                serviceResumables = null;

                // Clearing these makes the next Start build fresh instances. The storage that was
                // started is stopped first, then cleared.
                requestListener = null;
                RequestStorage.Stop();
                requestStorage = null;
                queueController = null;
            }
            

            TraceLog.WriteInformation( (int)MessageId.ServiceStop, (int)Verbose.V0, "TaskQueueService", "TaskQueueService Stopped" );
        }

        public bool ServiceReady
        {
            // Both groups must already exist, which means Start has run. Ready means every service
            // in both groups is ready.
            get { return services.ServiceReady && serviceResumables.ServiceReady; }
            set { throw new InvalidOperationException( "ServiceReady is readonly for TaskQueueService" ); }
        }

        #endregion

        #region IResumable Members

        public void Suspend()
        {
            // Needs Start to have run, because serviceResumables is created there.
            serviceResumables.Suspend();
            TraceLog.WriteInformation( (int)MessageId.ServiceSuspend, (int)Verbose.V0, "TaskQueueService", "Suspended TaskQueueService" );
        }

        public void Resume()
        {
            serviceResumables.Resume();
            TraceLog.WriteInformation( (int)MessageId.ServiceResume, (int)Verbose.V0, "TaskQueueService", "Resumed TaskQueueService" );
        }

        #endregion
    }
}
