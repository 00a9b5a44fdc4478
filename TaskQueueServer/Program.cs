using System;
using System.Threading;

namespace TaskQueue
{
    /// <summary>
    /// Starts the task queue service and keeps it up until Ctrl+C (SIGINT), then stops it.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };

            using (var service = new TaskQueueService())
            {
                service.Start();
                Console.WriteLine("TaskQueueServer started");
                stop.WaitOne();
            }
            Console.WriteLine("TaskQueueServer stopped");
        }
    }
}
