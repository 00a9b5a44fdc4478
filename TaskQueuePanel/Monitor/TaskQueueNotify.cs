using System;
using System.Drawing;
using System.Windows.Forms;

using TaskQueue.Monitor.Controls;

namespace TaskQueue.Monitor
{
    /// <summary>
    /// Keeps the panel beside the notification area: with AutoPosition on, the window is placed
    /// in the bottom-right corner of the screen, clear of the task bar, whenever it is shown or
    /// resized.
    /// </summary>
    public class TaskQueueNotify
    {
        private readonly TaskQueuePanel panel;
        private bool autoPosition;

        public TaskQueueNotify(TaskQueuePanel panel)
        {
            this.panel = panel;
            panel.VisibleChanged += (sender, e) => this.Place();
            panel.Resize += (sender, e) => this.Place();
        }

        /// <summary>Whether the panel is shown on screen.</summary>
        public bool Visible
        {
            get { return this.panel.Visible; }
        }

        public void AutoPosition(bool enable)
        {
            this.autoPosition = enable;
            this.Place();
        }

        private void Place()
        {
            if (!this.autoPosition || this.panel.WindowState != FormWindowState.Normal)
                return;

            Rectangle screen = Screen.PrimaryScreen.Bounds;
            int taskBarWidth = 0, taskBarHeight = 0;
            try
            {
                taskBarWidth = TaskBarInfo.Width;
                taskBarHeight = TaskBarInfo.Height;
            }
            catch (Exception)
            {
                // No shell task bar to ask (SHELL32 is missing): the working area stands for it.
                screen = Screen.PrimaryScreen.WorkingArea;
            }
            this.panel.Location = new Point(
                Math.Max(screen.Left, screen.Right - taskBarWidth - this.panel.Width),
                Math.Max(screen.Top, screen.Bottom - taskBarHeight - this.panel.Height));
        }
    }
}
