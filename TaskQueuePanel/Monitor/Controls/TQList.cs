/*
 * A user control that shows a paged list of tasks as 32-pixel rows stacked above a pager.
 * CreateControls is the single layout pass, run from SetTaskList, a pager page change, a resize or
 * SelectActivePage, and does nothing until OnLoad has run. It fits as many row slots as the height
 * allows and sets the page count. It picks the current page, by following the running task when
 * the user was on its page. It then reuses or rebuilds the TQListItem children and fills them with
 * that page's tasks. The last* fields carry one pass's result into the next. Toggling a row makes
 * its task the single active one, tracked by Guid so the choice survives rebuilds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace TaskQueue.Monitor.Controls
{
    public class TQList : UserControl
    {
        /// <summary>
        /// CreateControls returns early while this is false, so resizes raised by
        /// InitializeComponent setting Size do no layout.
        /// </summary>
        bool isLoaded = false;

        private IContainer components;
        #region "helper "
        /// <summary>
        /// Static, so one lock serialises CreateControls across every TQList instance.
        /// </summary>
        static object createControlsLocker = new Object();
        #endregion


        private TQClassicPager pager1;

        /// <summary>
        /// Replaced as a whole by SetTaskList; the rows show one page of its Infos.
        /// </summary>
        protected TaskQueue.Monitor.Data.TaskInfos taskInfos = new TaskQueue.Monitor.Data.TaskInfos();
        /// <summary>
        /// Strip above the topmost row slot, too short for another row; Draw fills it with the
        /// parent's back colour.
        /// </summary>
        private Rectangle headerPad = Rectangle.Empty;
        /// <summary>
        /// Union of the row slots with no item on the current page, rebuilt on each pass.
        /// </summary>
        private Rectangle footerPad = Rectangle.Empty;        
        /// <summary>
        /// Live child controls, one per task shown on the current page. Inside CreateControls a
        /// local list of slot rectangles has the same name, so there this.items means this field.
        /// </summary>
        private List<TQListItem> items = new List<TQListItem>();

        /// <summary>
        /// These hold the previous pass's results, with -1 meaning no pass yet; CreateControls
        /// compares them to decide whether to re-choose the current page.
        /// </summary>
        private Int32 lastMaxVisibleCount = -1;
        private Int32 lastHighLightPage = -1;
        private Int32 lastCurrentPage = -1;
        private Int32 lastPageCount = -1;
        /// <summary>
        /// Rows per page, kept at least 1 because RunningPage and the paging arithmetic divide by
        /// it.
        /// </summary>
        private Int32 MaxVisibleCount = 1;
        /// <summary>
        /// Guid of the toggled task, or Guid.Empty when none is toggled; UpdateActiveItem reapplies
        /// it to the items.
        /// </summary>
        private Guid activeItem = Guid.Empty;

        public TQList()
        {
            InitializeComponent();
        }
        #region "overrides"
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // OnLoad does no layout itself; the first pass comes from the next SetTaskList or
            // resize, and it starts from the reset state.
            ResetLastStatus();
            RegisterController();
            isLoaded = true;
        }
        #endregion

        #region "register handlers"
        protected void RegisterController()
        {
            // A page change rebuilds the rows for the newly chosen page.
            Pager.PageChanged += new PageChangeHandler(OnPageChanged);
            TaskQueueController.Singleton.RegisterDragDrop(this);
        }
        #endregion

        #region "public"
        public void SetTaskList(TaskQueue.Monitor.Data.TaskInfos tsk)
        {
            this.taskInfos = tsk;
            CreateControls();
        }
        #endregion

        #region "event handling"
        protected void OnPageChanged(IPager sender, PageChangeEventArgs args)
        {
            CreateControls();
        }       
        #endregion

        #region "virtual methods override"
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // CreateControls only sets headerPad when its slot loop breaks, so clearing it here
            // keeps a strip from an earlier size from being painted again.
            this.headerPad = Rectangle.Empty;
            CreateControls();
        }
        #endregion
        #region "virtual drawing methods"
        /// <summary>
        /// Overridden without calling base; Draw fills the whole client area itself, and the rows
        /// paint as child controls.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Draw(e.Graphics);
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            Draw(e.Graphics);
        }
        #endregion
        #region "properties"
        /// <summary>
        /// The pager seen through IPager: CreateControls sets PageCount and PageCurrent on it, and
        /// SelectActivePage calls SelectPage.
        /// </summary>
        protected IPager Pager
        {
            get
            {
                return this.pager1;
            }
        }

        #endregion

        /// <summary>
        /// Shows the page of the running task. With reset, a fresh layout pass does it, as the
        /// first pass does, so later layout changes keep following the running task.
        /// </summary>
        public void SelectActivePage(Boolean reset)
        {
            // After the reset lastMaxVisibleCount is -1 and lastCurrentPage equals
            // lastHighLightPage (both -1), so the next pass takes the branch that moves to the
            // running page.
            if (reset)
            {
                ResetLastStatus();
                CreateControls();
            }
            else if (RunningPage != -1)
            {
                // When no task is Working, RunningPage is -1 and the page is left as it is.
                Pager.SelectPage(RunningPage);
            }
            // Stored so that a later pass with a changed row count finds the user on the
            // highlighted page and keeps following the running task.
            lastHighLightPage = RunningPage;
        }
        /// <summary>
        /// Restores the state before the first pass. The two equal -1 values make CreateControls
        /// treat the user as following the running task.
        /// </summary>
        protected void ResetLastStatus()
        {
            lastMaxVisibleCount = -1;
            lastHighLightPage = -1;
            lastCurrentPage = -1;
            lastPageCount = -1;
            MaxVisibleCount = 1;
        }

        protected void CreateControls()
        {
            // Holds the shared static lock for the whole pass, including child creation and
            // layout.
            lock (createControlsLocker)
            {
                if (!isLoaded)
                    return;

                // Usable area: inner width, and the height above the pager minus vertical padding
                // and one more pixel.
                int totalWidth = (this.Width - (this.Padding.Left + this.Padding.Right));
                int totalHeight = (pager1.Top - (this.Padding.Top + this.Padding.Bottom)) - 1;
                #region "create panels"
                // Row height is fixed; only the number of rows depends on the control's height.
                int itemHeight = 32;

                // Slots are laid out bottom-up, starting directly above the pager and its bottom
                // padding, each step moving up by one row plus the top padding.
                Point start = new Point(this.Padding.Left, pager1.Top - itemHeight - this.Padding.Bottom);
                Size itemSize = new Size(totalWidth, itemHeight);
                Int32 stepHeight = itemHeight + this.Padding.Top;

                List<Rectangle> items = new List<Rectangle>();
                // Example with the designer sizes (pager Top 366, padding 1): totalHeight is 363
                // and the step is 33. Slots fall at Y 333, 300, ..., 3, which is 11 slots. The
                // 12th, at Y -30, goes above the top padding and becomes the header strip.
                for (Int32 i = 0; i < totalHeight + stepHeight; i += stepHeight)
                {
                    Rectangle current = new Rectangle(start, itemSize);
                    // A slot that would cross the top padding is not a row. It becomes the header
                    // strip, widened to the full control width.
                    if (current.Y < this.Padding.Top)
                    {
                        this.headerPad = current;
                        this.headerPad.X = 0;
                        this.headerPad.Width = this.Width;
                        break;
                    }
                    items.Add(current);
                    start.Y -= stepHeight;
                }
                // Reversed so slot 0 is the top row and tasks fill the page top to bottom.
                items.Reverse();
                #endregion

                // Kept at least 1, so a control too short for any slot still pages one task at a
                // time.
                MaxVisibleCount = Math.Max(1, items.Count);

                Int32 count = taskInfos.Infos.Count;

                // Example: 23 tasks at 11 per page give ceil(2.09) = 3 pages. No tasks give 0
                // pages.
                Pager.PageCount = (Int32)Math.Ceiling((Double)count / (Double)MaxVisibleCount);

                // When all tasks fit on one page, only page 0 can show them.
                if (count < MaxVisibleCount)
                    Pager.PageCurrent = 0;

                // Read after MaxVisibleCount is updated, so the running page is counted at the new
                // rows-per-page.
                Int32 runningPageIndex = RunningPage;

                // The page is re-chosen only when rows-per-page changed, which happens on the
                // first pass, after a reset, or on a resize that changes the row count. A user on
                // the running task's page follows it, a user on the last page stays on the new
                // last page, and anyone else goes to page 0. Example: the running task at index 20
                // is on page 1 at 11 per page and on page 2 at 8 per page.
                if (lastMaxVisibleCount != MaxVisibleCount)
                {
                    if (lastCurrentPage == lastHighLightPage)
                    {
                        // With no Working task the current page is kept.
                        if (runningPageIndex != -1)
                            Pager.PageCurrent = runningPageIndex;
                    }
                    else
                        if (lastCurrentPage == lastPageCount - 1)
                        Pager.PageCurrent = Pager.PageCount - 1;
                    else Pager.PageCurrent = 0;
                }

                // Counted on the page just chosen. Example: 23 tasks, 11 per page, page 2 gives
                // min(11, 23 - 22) = 1 row.
                Int32 visibleCountOnActivePage =
                    Math.Min(MaxVisibleCount, count - (MaxVisibleCount * Pager.PageCurrent));

                // When the needed row count differs from the existing children, all of them are
                // removed and disposed and a new set is built. When it matches, the children are
                // reused and only moved and refilled. Example: going from a full 11-row page to a
                // 1-row page rebuilds; going between two full pages reuses.
                Boolean isNull = (visibleCountOnActivePage != this.items.Count);

                if (isNull)
                {
                    foreach (TQListItem item in this.items)                        
                    {
                        this.Controls.Remove(item);
                        item.Dispose();
                    }
                    this.items.Clear();
                   
                    isNull = true;
                }
                // Saved for the comparison at the next pass.
                lastMaxVisibleCount = MaxVisibleCount;
                lastCurrentPage = Pager.PageCurrent;
                lastPageCount = Pager.PageCount;
                lastHighLightPage = runningPageIndex;

                // Cleared so the footer is rebuilt only from this pass's empty slots.
                footerPad = System.Drawing.Rectangle.Empty;

                Int32 tasksCounts = taskInfos.Infos.Count;


                // Creates children only up to the count this page needs. After a reuse the count
                // already matches, so nothing is created. New children are placed now but are
                // added to Controls only further down.
                foreach (Rectangle rectangle in items)
                {
                    if (this.items.Count < visibleCountOnActivePage)
                    {
                        TQListItem item = new TQListItem();
                        item.Toggle += new EventHandler(OnItemToggle);
                        item.BackColor = Color.White;
                        item.ForeColor = Color.Black;
                        item.Location = rectangle.Location;
                        item.Size = rectangle.Size;
                        this.items.Add(item);
                    }
                }
                Boolean suspended = false;
                #region "create items"

                // Second walk over the slots. A slot past the last child joins the footer, and a
                // reused child is moved to its slot, with layout suspended once before the first
                // move.
                Int32 idx = 0;
                foreach (Rectangle rectangle in items)
                {

                    if (idx >= this.items.Count)
                    {

                        // Rectangle.Union with an empty rectangle would stretch to the origin, so
                        // the first spare slot seeds the footer before the union.
                        if (Rectangle.Empty == footerPad)
                            footerPad = rectangle;
                        footerPad = System.Drawing.Rectangle.Union(footerPad, rectangle);
                    }
                    else
                        if (!isNull)
                    {
                        // Only reused children are moved here; new ones got their slot when they
                        // were created.
                        if (!suspended)
                            this.SuspendLayout();
                        suspended = true;
                        TQListItem item = this.items[idx];

                        item.Location = rectangle.Location;
                        item.Size = rectangle.Size;
                    }
                    idx++;
                }
                #endregion

                #region "update items content"
                TaskQueue.Monitor.Data.TaskInfoCollection infos =
                            new TaskQueue.Monitor.Data.TaskInfoCollection();

                // First task index of the current page. Example: page 2 at 11 per page starts at
                // 22, and with 23 tasks shows only task 22.
                Int32 firstRow = (MaxVisibleCount * Pager.PageCurrent);
                for (Int32 rowIndex = firstRow; rowIndex < (firstRow + visibleCountOnActivePage); rowIndex++)
                {

                    if (rowIndex < taskInfos.Infos.Count)
                    {
                        

                        infos.Add(taskInfos.Infos[rowIndex]);
                    }
                }

                Int32 it = 0;
                // Tasks go to children in order, so child i shows task firstRow + i.
                foreach (TaskQueue.Monitor.Data.TaskInfo info in infos)
                {
                    if (it < this.items.Count)
                    {
                        TQListItem node =  this.items[it++];
                        node.TaskInfo = info;
                        
                    }
                }
                // Only a rebuilt set is added to Controls. Toggles are then reapplied from
                // activeItem so the active task's row shows as toggled again after a rebuild.
                if (isNull)
                {
                    if (!suspended)
                    {
                        suspended = true;
                        this.SuspendLayout();
                    }
                    this.Controls.AddRange(this.items.ToArray());
                    //update toggles
                    UpdateActiveItem();
                }
                #endregion
                if (suspended)
                    this.ResumeLayout();
                // Repaints at once so the header and footer strips match the new layout.
                this.Refresh();
            }
        }
        protected void OnItemToggle(Object sender, EventArgs e)
        {
            // Flipping the clicked row and storing its Guid, then UpdateActiveItem, leaves at most
            // that one row toggled. Clicking the toggled row again clears the choice.
            if (sender is TQListItem)
            {
                TQListItem item = sender as TQListItem;
                item.IsToggled = !item.IsToggled;
                this.activeItem = (item.IsToggled) ? item.TaskInfo.Guid : Guid.Empty;
                UpdateActiveItem();
            }
        }

        /// <summary>
        /// Each item is toggled exactly when its task's Guid equals activeItem.
        /// </summary>
        protected void UpdateActiveItem()
        {
            foreach (TQListItem item in this.items)
            {
                item.IsToggled = (item.TaskInfo.Guid == activeItem);
            }
        }
        /// <summary>
        /// Page of the first Working task, found as its index divided by rows-per-page, or -1 when
        /// no task is Working. Example: index 15 at 11 per page is page 1.
        /// </summary>
        protected Int32 RunningPage
        {
            get
            {
                Int32 runningPage = -1;
                for (Int32 i = 0; i < taskInfos.Infos.Count; i++)
                {
                    TaskQueue.Monitor.Data.TaskInfo info = taskInfos.Infos[i];
                    if(TaskQueue.Monitor.Data.TaskStatus.Working == info.TaskStatus)
                    {
                        runningPage = (i / MaxVisibleCount);
                        break;
                    }
                }
                return runningPage;
            }
        }

        /// <summary>
        /// Paints the whole client in the control's back colour, then the header strip in the
        /// parent's back colour, then the footer strip.
        /// </summary>
        protected void Draw(Graphics gfx)
        {

            //draw pads
            using (Brush brush = new SolidBrush(this.BackColor))
            {
                gfx.FillRectangle(brush, this.ClientRectangle);
            }
            if (!this.headerPad.IsEmpty)
            {
                using (Brush brush = new SolidBrush(this.Parent .BackColor))
                {
                    gfx.FillRectangle(brush, this.headerPad);
                }
            }
            Color padcolor = Color.White;
            // With no rows shown, the footer takes the background colour instead of white.
            if (this.items.Count == 0)
                padcolor = this.BackColor;
            if (!this.footerPad.IsEmpty)
            {
                using (Brush brush = new SolidBrush(padcolor))
                {
                    gfx.FillRectangle(brush, this.footerPad);
                }
            }
        }
        #region "designer stuff"
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        protected void InitializeComponent()
        {
            this.pager1 = new TaskQueue.Monitor.Controls.TQClassicPager();
            this.SuspendLayout();
            // 
            // pager1
            // 
            this.pager1.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.pager1.BackColor = System.Drawing.Color.Black;
            this.pager1.ForeColor = System.Drawing.Color.White;
            this.pager1.Location = new System.Drawing.Point(0, 366);
            this.pager1.Margin = new System.Windows.Forms.Padding(0);
            this.pager1.MinimumSize = new System.Drawing.Size(288, 0);
            this.pager1.Name = "pager1";
            this.pager1.PageCount = 0;
            this.pager1.PageCurrent = 0;
            this.pager1.Size = new System.Drawing.Size(600, 48);
            this.pager1.TabIndex = 0;
            // 
            // TQList
            // 
            this.AllowDrop = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Silver;

            this.Controls.Add(this.pager1);
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "TQList";
            this.Padding = new System.Windows.Forms.Padding(1);
            this.Size = new System.Drawing.Size(600, 414);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
