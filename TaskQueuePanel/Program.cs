using System;
using System.Windows.Forms;

namespace TaskQueue.Monitor
{
    /// <summary>
    /// Runs the monitor window while the native task queue services and callback are registered.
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
        }
    }
}
