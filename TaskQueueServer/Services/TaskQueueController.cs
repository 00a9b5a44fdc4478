/*
 * Runs a TaskQueueRunner loop through ThreadRunner.RunAsync at the lowest thread priority and
 * exposes it as a resumable service. Start and Stop share one lock, so they cannot overlap. Each
 * of them polls IsRunning every 100 ms, printing a dot per wait, until the loop has really started
 * or ended. Suspend and Resume simply call Stop and Start.
 */
using System;

using TaskQueue.Threads;
using TaskQueue.Common.Utils;


namespace TaskQueue.Services
{
    public class TaskQueueController : IService, IResumable
    {
        TaskQueue.Tasks.TaskQueueRunner runner = new TaskQueue.Tasks.TaskQueueRunner();
        object startStopSync = new object();

        public void Start()
        {
            lock (startStopSync)
            {
                if (!runner.IsRunning)
                {
                    ThreadRunner.RunAsync(runner, System.Threading.ThreadPriority.Lowest);

                    // Wait the loop to be run
                    while (!runner.IsRunning)
                    {
                        Console.Write(".");
                        ThreadHandler.Yield(100);
                    }
                    // ServiceReady is set only after the loop reports that it is running.
                    this.ServiceReady = true;
                }
            }
        }

        public void Stop()
        {
            lock (startStopSync)
            {
                if (runner.IsRunning)
                {
                    runner.Stop();
                }

                // Wait the loop to be stopped
                while (runner.IsRunning)
                {
                    Console.Write(".");
                    ThreadHandler.Yield(100);
                }
            }
        }

        public bool IsRunning
        {
            get { return runner.IsRunning; }
        }

        TaskQueue.Common.Utils.SafeBoolean isReady = new TaskQueue.Common.Utils.SafeBoolean(false);
        public bool ServiceReady
        {
            get { return isReady; }
            set { isReady.Value = value; }
        }

        #region IResumable Membres

        public void Suspend()
        {
            Stop();
        }

        public void Resume()
        {
            Start();
        }

        #endregion
    }
}
