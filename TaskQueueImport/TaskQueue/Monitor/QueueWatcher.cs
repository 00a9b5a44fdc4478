using System;
using TaskQueueImport.Commands;
using System.Threading;

namespace TaskQueue.Monitor
{
    /// <summary>
    /// Polls the queue status on a thread-pool thread until a reply arrives or StopDaemon is set,
    /// then raises QueueReady.
    /// </summary>
    public class QueueWatcher
    {
        #region Event Handler

        #region QueueReady Event

        private event EventHandler QueueReadyHandler = null;

        public event EventHandler QueueReady
        {
            // The add and remove accessors lock the instance, because the pool thread reads the
            // same delegate when it raises the event.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                QueueReadyHandler += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                QueueReadyHandler -= value;
            }
        }

        /// <summary>
        /// Handler exceptions are swallowed here; otherwise they would be rethrown by EndInvoke in
        /// WatchQueueDone on the pool thread.
        /// </summary>
        private void FireQueueReady()
        {
            if (null == QueueReadyHandler)
                return;
            
            try
            {
                QueueReadyHandler(this, new EventArgs());
            }
            catch
            {
            }
        }
        #endregion

        #endregion

        #region Constructors
        public QueueWatcher(EventHandler onQueueReady)
         {
             if (null != onQueueReady)
                QueueReadyHandler += onQueueReady;
         }
        #endregion


        #region Thread safe call
        /// <summary>
        /// This is used to hide the IAAsyncCall interface to the caller
        /// </summary>
        /// <param name="cb"></param>
        public void RunAsync(VoidCB cb)
        {
            // The delegate itself is passed as the async state, so that WatchQueueDone can call
            // EndInvoke on it.
            cb.BeginInvoke(new AsyncCallback(WatchQueueDone), cb);
        }
        /// <summary>
        /// Convertion routine from IAsyncResult to VoidCB back
        /// </summary>
        /// <param name="ar"></param>
        private void WatchQueueDone(IAsyncResult ar)
        {
            VoidCB cb = ar.AsyncState as VoidCB;
            // EndInvoke pairs with BeginInvoke and rethrows any exception from WatchQueue.
            cb.EndInvoke(ar);
        }
        #endregion

        #region Method to watch the queue
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void WatchQueueAsync()
        {
            // A call is ignored while a watch is already running; the flag is set here, in the
            // same locked step as the check, so a second call can not start another loop.
            if (IsRunning)
                return;
            IsRunning = true;
            RunAsync(new VoidCB(WatchQueue));
        }

        //The method to launch in Async mode, it watches the status of the taskqueue
        //in order to determine that this one is launch and ready
        private void WatchQueue()
        {
            IsRunning = true;
            // Polls every 500 ms. Setting StopDaemon ends the loop within one interval plus one
            // status call.
            while (!StopDaemon)
            {
                if (FetchTaskQueueReady())
                    break;
                
                //ok it is not ok just sleep more :-) !!!
                Thread.Sleep(500);
            }
            IsRunning = false;
            // Raised both when the queue answers and when StopDaemon ends the loop; TaskQueueReady
            // tells the two apart.
            FireQueueReady();
        }
        #endregion

        #region handle TaskQueue status is running or not
        /// <summary>
        /// These flags are read and written by both the caller's thread and the pool thread.
        /// </summary>
        private TaskQueue.Common.Utils.SafeBoolean isRunning = new TaskQueue.Common.Utils.SafeBoolean(false);
        public bool IsRunning
        {
            get { return isRunning.Value; }
            set { isRunning.Value = value; }
        }

        private TaskQueue.Common.Utils.SafeBoolean stopDaemon = new TaskQueue.Common.Utils.SafeBoolean(false);
        public bool StopDaemon
        {
            get { return stopDaemon.Value; }
            set { stopDaemon.Value = value; }
        }

        private TaskQueue.Common.Utils.SafeBoolean taskQueueReady = new TaskQueue.Common.Utils.SafeBoolean(false);
        public bool TaskQueueReady
        {
            get { return taskQueueReady.Value; }
        }

        private bool FetchTaskQueueReady()
        {
            // Ready means the status command returned any non-empty reply, not that the reply says
            // Ok.
            taskQueueReady.Value = String.Empty != TaskQueueManagement.Status;
            return taskQueueReady.Value;
        }

        /// <summary>
        /// Sends a new status command and is true only if the whole reply equals "Ok". It stays
        /// false until the watcher has seen the queue ready, and false on any exception.
        /// </summary>
        public bool TaskQueueEnabled
        {
            get
            {
                bool retval = false;
                try
                {
                    if (TaskQueueReady)
                        retval = "Ok" == TaskQueueManagement.Status;
                }
                catch
                {
                    retval = false;
                }
                return retval;
            }
        }
        #endregion
    }
}
