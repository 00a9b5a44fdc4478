using System;
using System.Windows.Forms;

namespace TaskQueue.Monitor
{
    /// <summary>
    /// Runs the monitor window while the native task queue services and callback are registered.
    /// The process ends with the window: a background refresh may still wait on the closed window,
    /// and Mono would wait for it.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            using (new TaskQueueEvents())
            {
                Application.Run(new TaskQueuePanel());
            }
            Environment.Exit(0);
        }
    }
}
