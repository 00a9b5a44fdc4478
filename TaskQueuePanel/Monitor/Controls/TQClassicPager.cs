/*
 * Draws equal cells, a previous arrow, one per page and a next arrow, around a zero-based current
 * page. Clicks and SelectPage share one range check before changing the page and raising
 * PageChanged, while setting PageCurrent only redraws. Cell serves both painting and hit-testing,
 * so the two agree.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TaskQueue.Monitor.Controls
{
    /// <summary>
    /// A row of page numbers between previous and next arrows. Clicking one selects that page
    /// and raises PageChanged; SelectPage does the same from code.
    /// </summary>
    public class TQClassicPager : Control, IPager
    {
        private int pageCount;
        private int pageCurrent;

        public TQClassicPager()
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        public event PageChangeHandler PageChanged;

        public int PageCount
        {
            get { return this.pageCount; }
            // Pulls the current page into the new range: on page 4 of 5, setting 3 pages moves it
            // to 2. With 0 pages, Max brings -1 back to 0.
            set { this.pageCount = Math.Max(0, value); this.pageCurrent = Math.Max(0, Math.Min(this.pageCurrent, this.pageCount - 1)); this.Invalidate(); }
        }

        public int PageCurrent
        {
            get { return this.pageCurrent; }
            set { this.pageCurrent = Math.Max(0, value); this.Invalidate(); }
        }

        public void SelectPage(int runningPage)
        {
            // Out-of-range pages are ignored, so an arrow at either end does nothing and raises no
            // event.
            if (runningPage < 0 || runningPage >= this.PageCount) return;
            this.PageCurrent = runningPage;
            if (this.PageChanged != null) this.PageChanged(this, new PageChangeEventArgs(runningPage));
        }

        /// <summary>The cells: previous arrow, one per page, next arrow.</summary>
        private Rectangle Cell(int index)
        {
            // With 140 pixels and 5 pages there are 7 cells of 20 pixels, and cell i starts at x =
            // 20·i.
            int width = Math.Max(1, this.Width / (this.PageCount + 2));
            return new Rectangle(index * width, 0, width, this.Height);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            for (int i = 0; i < this.PageCount + 2; i++)
            {
                if (!this.Cell(i).Contains(e.Location)) continue;
                if (i == 0) this.SelectPage(this.PageCurrent - 1);
                else if (i == this.PageCount + 1) this.SelectPage(this.PageCurrent + 1);
                else this.SelectPage(i - 1);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            using (Brush back = new SolidBrush(this.BackColor))
                e.Graphics.FillRectangle(back, this.ClientRectangle);
            if (this.PageCount < 2) return;
            for (int i = 0; i < this.PageCount + 2; i++)
            {
                // Page cells are labelled with the cell index, so page 0 reads 1. Cell i is
                // highlighted when it holds page i - 1.
                string label = i == 0 ? "<" : i == this.PageCount + 1 ? ">" : i.ToString();
                Color color = (i - 1 == this.PageCurrent) ? Color.Lime : this.ForeColor;
                TextRenderer.DrawText(e.Graphics, label, this.Font, this.Cell(i), color,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }
    }
}
