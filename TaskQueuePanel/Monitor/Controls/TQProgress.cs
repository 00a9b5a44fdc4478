/*
 * Draws a flat bar with a one-pixel border whose filled width follows Progress, fading the fill
 * when the row is not highlighted.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TaskQueue.Monitor.Controls
{
    /// <summary>
    /// A flat progress bar: Progress from 0 to 1 fills it in the fore colour, brighter when the row
    /// is highlighted.
    /// </summary>
    public class TQProgress : Control
    {
        private float progress;
        private bool isHighLight;

        public TQProgress()
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        public float Progress
        {
            get { return this.progress; }
            // Values are clamped to 0..1, so 1.5 draws a full bar and -0.2 an empty one.
            set { this.progress = Math.Max(0f, Math.Min(1f, value)); this.Invalidate(); }
        }

        public bool IsHighLight
        {
            get { return this.isHighLight; }
            set { this.isHighLight = value; this.Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            using (Brush back = new SolidBrush(this.BackColor))
                e.Graphics.FillRectangle(back, this.ClientRectangle);
            // Alpha 160 blends the fore colour with the background for rows that are not
            // highlighted.
            Color fill = this.IsHighLight ? this.ForeColor : Color.FromArgb(160, this.ForeColor);
            using (Brush bar = new SolidBrush(fill))
                e.Graphics.FillRectangle(bar, 0, 0, (int)(this.Width * this.progress), this.Height);
            using (Pen border = new Pen(this.ForeColor))
                e.Graphics.DrawRectangle(border, 0, 0, this.Width - 1, this.Height - 1);
        }
    }
}
