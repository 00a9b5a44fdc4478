/*
 * Runs services on background threads through ThreadRunner. ServiceRunner wraps one IService and
 * passes on Start, Stop and readiness, plus Suspend and Resume when the service supports them; its
 * Run method is the thread body and calls Start. ServicesRunner owns a list of runners and starts
 * each on its own thread. It stops them in reverse order of addition and is ready only when every
 * runner is ready.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;



using TaskQueue.Utils;

using TaskQueue.Threads;
using TaskQueue.Services;



namespace TaskQueue.Services
{
    #region ServiceRunner

    public class ServiceRunner : IService, IResumable, IRunnable, IDisposable
    {
        private IService service;

        public ServiceRunner( IService service )
        {
            this.service = service;
        }

        public void RunAsync()
        {
            ThreadRunner.RunAsync( this );
        }


        #region IService Members

        public static ServiceRunner RunAsync( IService service )
        {
            var runner = new ServiceRunner( service );
            runner.RunAsync();

            return runner;
        }

        public void Start()
        {
            service.Start();
        }

        public void Stop()
        {
            service.Stop();
        }

        public bool ServiceReady
        {
            get { return service.ServiceReady; }
            set { service.ServiceReady = value; }
        }

        #endregion

        #region IRunnable Members

        public void Run()
        {
            Start();
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Stops the wrapped service and drops the reference even if Stop throws. After this the
        /// runner holds no service.
        /// </summary>
        public void Dispose()
        {
            try
            {
                service.Stop();
            }
            finally
            {
                service = null;
            }
        }

        #endregion

        #region IResumable Members

        public void Suspend()
        {
            // A service that is not IResumable ignores Suspend and Resume.
            if( service is IResumable )
            {
                ( service as IResumable ).Suspend();
            }
        }

        public void Resume()
        {
            if( service is IResumable )
            {
                ( service as IResumable ).Resume();
            }
        }

        #endregion
    }

    #endregion

    #region ServicesRunner

    public class ServicesRunner : IService, IResumable, IRunnable, IDisposable
    {
        private List<ServiceRunner> services = new List<ServiceRunner>();


        public ServicesRunner()
        {
        }

        public ServicesRunner( IService[] servicesCollection )
        {
            Add( servicesCollection );
        }

        #region Add Methods

        public void Add( IService service )
        {
            services.Add( new ServiceRunner( service ) );
        }

        public void Add( IService[] servicesCollection )
        {
            // The array must not be null. The assert runs only in Debug builds; in other builds a
            // null array fails in the foreach with a NullReferenceException.
            Debug.Assert( servicesCollection != null );

            foreach( var service in servicesCollection )
            {
                Add( service );
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Each runner's Dispose stops its service, so every service is stopped once.
        /// </summary>
        public void Dispose()
        {
            foreach( var service in services )
            {
                service.Dispose();
            }

            services.Clear();
        }

        #endregion

        #region IRunnable Members

        public void RunAsync()
        {
            ThreadRunner.RunAsync( this );
        }

        /// <summary>
        /// Creates and starts a runner for a single service. That runner is not added to this
        /// collection's list.
        /// </summary>
        public static ServiceRunner RunAsync( IService service )
        {
            var runner = new ServiceRunner( service );
            runner.RunAsync();

            return runner;
        }

        #endregion

        #region IRunnable Members

        public void Run()
        {
            Start();
        }

        #endregion

        #region IService Members

        public void Start()
        {
            // Each runner gets its own thread, so Start returns without waiting for any service to
            // become ready. Callers poll ServiceReady instead.
            foreach( var service in services )
            {
                service.RunAsync();
            }
        }

        public void Stop()
        {
            // Stopping works on a reversed copy, so the service added last stops first and the
            // list itself keeps its order.
            var orderedServices = new List<ServiceRunner>();

            orderedServices.AddRange( services );
            orderedServices.Reverse();

            foreach( var service in orderedServices )
            {
                service.Stop();
            }
        }

        public bool ServiceReady
        {
            get
            {
                // Starts at true and combines each runner with a non-short-circuit AND. Every
                // runner is queried, and an empty collection reports ready.
                bool ready = true;
                foreach( var runner in services )
                {
                    ready &= runner.ServiceReady;
                }

                return ready;
            }
            set
            {
                // Readiness comes from the member runners and cannot be set.
                throw new InvalidOperationException( "ServiceReady is readonly for ServicesRunner" );
            }
        }

        #endregion

        #region IResumable Members

        public void Suspend()
        {
            // Every element is a ServiceRunner, which implements IResumable, so this cast
            // succeeds.
            foreach( IResumable resumable in services )
            {
                resumable.Suspend();
            }
        }

        public void Resume()
        {
            foreach( IResumable resumable in services )
            {
                resumable.Resume();
            }
        }

        #endregion
    }

    #endregion
}
