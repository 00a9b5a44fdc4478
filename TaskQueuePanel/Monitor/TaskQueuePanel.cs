/*
 * The main window, made of a status header (TQInfo) and a paged task list (TQList), that lives
 * mostly in the system tray. OnLoad adds system-menu entries, hooks the header's events and
 * creates a TaskInfosEventSynchronizer, which calls OnNewTaskInfo with the queue status and task
 * infos. It then starts the controller. Each update is filtered and sorted by
 * GetTaskInfosToDisplay before going to the list. The queue status chooses the tray and window
 * icon and decides whether the list follows the running task. Showing, hiding and closing all go
 * through ToggleVisibility, and each sets the controller's YieldTime: 100 while shown and 1000
 * while hidden.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using TaskQueue.Monitor.Data;
using TaskQueue.Monitor.Controls;


namespace TaskQueue.Monitor
{
    public enum TaskQueueStatus
    {
        Active,
        Suspended,
        Off
    }
   
    /// <summary>
    /// OnNewTaskInfo has this shape and is what the synchronizer is given.
    /// </summary>
    public delegate void TaskInfosHandler(TaskQueueStatus status,TaskInfos taskInfos);
    public delegate void TaskInfosHandlerSync(TaskQueueStatus status, TaskInfos taskInfos, List<WaitHandle> waitHandles);

    public class TaskQueuePanel : Form
    {

        /// <summary>
        /// Command IDs for the two inserted system-menu items; WndProc matches WM_SYSCOMMAND's
        /// WParam against them.
        /// </summary>
        private const Int32 m_AboutID = 0x100;
        private const Int32 m_TechModeID = m_AboutID + 1;
        /// <summary>
        /// Last known queue status, Off until the first update or status change. It picks the icon
        /// and gates SynchronizeActivePage.
        /// </summary>
        private TaskQueueStatus taskQueueStatus = TaskQueueStatus.Off;
        private TaskQueueNotify notify;
        private TaskInfosEventSynchronizer taskInfosEvent;
        private SystemMenu m_SystemMenu;
        /// <summary>
        /// One Icon per bitmap instance, so repeated updates with the same status reuse an icon
        /// instead of calling GetHicon again.
        /// </summary>
        private Dictionary<Bitmap, System.Drawing.Icon> iconMap = new Dictionary<Bitmap, System.Drawing.Icon>();
        /// <summary>
        /// Window state saved on hide and restored on show. Before the first hide it is the default
        /// value, Normal.
        /// </summary>
        private FormWindowState lastState;
        

        private IContainer components;
        private TaskQueue.Monitor.Controls.TQList tqList1;
        private TaskQueue.Monitor.Controls.TQInfo tqInfo1;
        private NotifyIcon notifyIcon1;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem showToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem exitToolStripMenuItem;


        public TaskQueuePanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// notify is created before Activate because OnDeactivate reads notify and so needs it to
        /// exist.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            CreateSysMenu();
            notify = new TaskQueueNotify(this);
            CreateNotifytoolType();
            UpdateNotifyIcon();
            tqInfo1.StatusChanged += new EventHandler<StatusEventArgs>(OnStatusChanged);
            tqInfo1.SyncRequired += new EventHandler(OnSyncRequired);
            RegisterController();
            this.Activate();
            // The designer starts the form Minimized, so by default it is hidden here and shows
            // only in the tray.
            if (FormWindowState.Minimized == this.WindowState)
            {
                this.Hide();
            }

            // The controller is started only after the header events and the synchronizer are in
            // place.
            TaskQueueController.Singleton.StartAsync();
            TaskQueueController.Singleton.RegisterDragDrop(this);

        }

        /// <summary>
        /// While the window is visible, a close request becomes minimise-and-hide. A close only
        /// goes through once the window is hidden, which is how the Exit item closes it.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (Visible)
            {
                e.Cancel = true;
                WindowState = FormWindowState.Minimized;
                this.Hide();
            }
        }


        private void RegisterController()
        {
            // Binds the form and OnNewTaskInfo to a new synchronizer held in taskInfosEvent.
            taskInfosEvent = new TaskInfosEventSynchronizer(this, OnNewTaskInfo);

        }

        /// <summary>
        /// Each insert goes to position 0 and pushes the earlier ones down. The final top order is
        /// Tech Mode, About, separator, then the standard items. Without a system menu the form
        /// runs without these items.
        /// </summary>
        private void CreateSysMenu()
        {
            try
            {
                // Retrieve SysMenu instance for this window... 
                m_SystemMenu = SystemMenu.FromForm(this);
                m_SystemMenu.InsertSeparator(0);
                m_SystemMenu.InsertMenu(0, m_AboutID, "About ...");
                m_SystemMenu.InsertMenu(0, m_TechModeID, "Tech Mode ...");

            }
            catch (NoSystemMenuException)
            {
            }
        }

        /// <summary>
        /// The two custom commands are handled before base.WndProc runs; every message, these
        /// included, still reaches base.WndProc.
        /// </summary>
        protected override void WndProc(ref Message msg)
        {
            if (msg.Msg == (Int32)WindowMessages.wmSysCommand)
            {
                switch (msg.WParam.ToInt32())
                {
                    case m_TechModeID:
                        ActivateTechMode();
                        break;
                    case m_AboutID:
                        // The About text shows the executing assembly's version.
                        Version ver = Assembly.GetExecutingAssembly().GetName().Version;
                        String about = "TaskQueue Panel Software\n";
                        about += "Version " + ver.ToString();

                        MessageBox.Show(this, about, "About");
                        break;
                }
            }
            base.WndProc(ref msg);
        }

        private void ActivateTechMode()
        {
            MessageBox.Show(this,"Tech Mode not available", "Tech Mode", MessageBoxButtons.OK);
        }
        #region "notifytool"
        private void CreateNotifytoolType()
        {
            notify.AutoPosition(true);
        }
        /// <summary>
        /// Summary text from the header, also copied into the tray tooltip on each update.
        /// </summary>
        public String ResumedStatus
        {
            get
            {
                return tqInfo1.ResumedStatus;
            }
        }




        /// <summary>
        /// The tooltip is refreshed on every update, but the icon only when the status differs from
        /// the stored one. The filtered list then replaces the one shown.
        /// </summary>
        private void OnNewTaskInfo(TaskQueueStatus status, TaskInfos taskInfos)
        {
            notifyIcon1.Text = tqInfo1.ResumedStatus;
            Boolean updateNotifyIcon = (status != taskQueueStatus);
            taskQueueStatus = status;
            if (updateNotifyIcon)
                UpdateNotifyIcon();
            taskInfos = GetTaskInfosToDisplay(taskInfos);
            tqList1.SetTaskList(taskInfos);
        }

        /// <summary>
        /// Moves the list to the running task's page without a reset.
        /// </summary>
        private void OnSyncRequired(Object sender, EventArgs e)
        {            
            SynchronizeActivePage(false);
        }

        /// <summary>
        /// Only while Active; in other states the list keeps the page the user chose.
        /// </summary>
        private void SynchronizeActivePage(Boolean reset)
        {
            if (taskQueueStatus == TaskQueueStatus.Active)
                tqList1.SelectActivePage(reset);
        }

        /// <summary>
        /// A status change from the header also resets the list's layout state, so the next pass
        /// jumps to the running task's page.
        /// </summary>
        private void OnStatusChanged(Object sender, StatusEventArgs e)
        {
            taskQueueStatus = e.TaskQueueStatus;
            UpdateNotifyIcon();
            SynchronizeActivePage(true);
        }

        /// <summary>
        /// Active maps to the play image and Suspended to pause; any other status, Off included,
        /// maps to stop.
        /// </summary>
        private Bitmap ImageTaskQueue
        {
            get
            {
                Image image = null;
                switch (taskQueueStatus)
                {
                    case TaskQueueStatus.Active:
                        image = IconesProxy.Ico16_Play;
                        break;
                    case TaskQueueStatus.Suspended:
                        image = IconesProxy.Ico16_Pause;
                        break;
                    default:
                        image = IconesProxy.Ico16_Stop;
                        break;
                }

                return image as Bitmap;
            }
        }

        /// <summary>
        /// Looks up the cache by the bitmap from ImageTaskQueue and creates the icon on the first
        /// use of that bitmap.
        /// </summary>
        private Icon IconTaskQueue
        {
            get
            {
                Bitmap bm = ImageTaskQueue;
                if (!iconMap.ContainsKey(ImageTaskQueue))
                {
                    iconMap.Add(bm, Icon.FromHandle(bm.GetHicon()));
                }
                return iconMap[bm];
            }
        }

        /// <summary>
        /// Means "shown and not minimized", not "has focus". A hidden window counts as minimized
        /// even where the platform reports it Normal, as Mono does for a window it has hidden.
        /// </summary>
        public Boolean IsActive
        {
            get
            {
                return this.Visible && (this.WindowState != FormWindowState.Minimized);
            }
        }

        /// <summary>
        /// The tray menu item reads Hide while the window is shown and Show otherwise. The window's
        /// own icon is changed only while it is shown.
        /// </summary>
        private void UpdateNotifyIcon()
        {
            try
            {
                showToolStripMenuItem.Text = this.IsActive ? "&Hide" : "&Show";
                notifyIcon1.Icon = IconTaskQueue;
                if (IsActive)
                    this.Icon = IconTaskQueue;
            }
            catch
            {
            }
        }
        #endregion

        private void notifyIcon1_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The first click of a double click has already toggled the window (MouseClick), so a
        /// second toggle here would put it back.
        /// </summary>
        private void notifyIcon1_DoubleClick(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Hiding saves the state, minimises and hides. Showing restores the saved state, activates
        /// the window and, when Active, moves the list to the running page. Both paths then refresh
        /// the icon and menu text and set YieldTime from the new visibility.
        /// </summary>
        public void ToggleVisibility()
        {

            if (IsActive)
            {
                lastState = this.WindowState;
                WindowState = FormWindowState.Minimized;
                this.Hide();
            }
            else
            {
                this.Show();
                WindowState = lastState;
                this.Activate();
                if (taskQueueStatus == TaskQueueStatus.Active)                    
                    tqList1.SelectActivePage(false);
            }
            UpdateNotifyIcon();
            TaskQueueController.YieldTime = (IsActive) ? 100 : 1000;
        }

        private void showToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToggleVisibility();

        }

        /// <summary>
        /// Hiding first makes Visible false, so OnClosing lets the Close that follows go through.
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (IsActive)
                ToggleVisibility();

            this.Close();
        }


        #region "overrides"
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // A focused window gets the short YieldTime.
            TaskQueueController.YieldTime = 100;
        }

        /// <summary>
        /// A window deactivated while minimised is hidden to the tray. YieldTime is 1000 in that
        /// case and 100 when the window stays shown without focus.
        /// </summary>
        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);

            Boolean visible = notify.Visible;
            if (FormWindowState.Minimized == this.WindowState)
            {                
                this.Hide();
                UpdateNotifyIcon();
            }
            TaskQueueController.YieldTime = (IsActive) ? 100 : 1000;
        }

        #endregion

        /// <summary>
        /// Only the left button toggles; the context menu is assigned to the icon separately.
        /// </summary>
        private void notifyIcon1_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                ToggleVisibility();
        }

        /// <summary>
        /// Comparison for List.Sort, oldest Date first.
        /// </summary>
        private static Int32 SortTaskInfobyAscendingDate(TaskInfo t1,TaskInfo t2)
        {
            return t1.Date.CompareTo(t2.Date);            
        }

        /// <summary>
        /// Arguments swapped, so the newest Date comes first.
        /// </summary>
        private static Int32 SortTaskInfobyDescendingDate(TaskInfo t1, TaskInfo t2)
        {
            return t2.Date.CompareTo(t1.Date); 
        }

        /// <summary>
        /// Keeps only "Macro" tasks. The status filter is a flag set, and a task stays only if all
        /// its status bits are in it. The name match is case-insensitive and never removes a
        /// Working task. With Done or Error in the filter the list is newest first. Otherwise it
        /// is oldest first, grouped High, Medium, Low, and other priorities are dropped.
        /// </summary>
        private TaskInfos GetTaskInfosToDisplay(TaskInfos taskInfos)
        {
            TaskInfos result = new TaskInfos();
            // A null input gives an empty list rather than an error.
            if (taskInfos == null)
                return result;
            // The result holds its own list, so the removals below leave the caller's Infos
            // unchanged.
            result.Infos.AddRange(taskInfos.Infos.FindAll(ti => ti.Type == "Macro"));
            //filtering by status
            TaskStatus statusFilter = tqInfo1.GetStatusFilter();
            // statusFilter & status equals status exactly when every bit set in the status is also
            // set in the filter; a status with no bits set always passes.
            result.Infos.RemoveAll(delegate(TaskInfo ti) {
                return ((statusFilter & ti.TaskStatus) != ti.TaskStatus);
            });
            //filtering by patient name
            String filterName = TaskQueueController.Singleton.Filter;
            // Only a non-empty filter narrows the list. A task stays when its patient name
            // contains the filter anywhere.
            if (String.Empty != filterName)
                result.Infos.RemoveAll(ti=> {
                    Int32 pos = ti.PatientName.IndexOf(filterName,StringComparison.InvariantCultureIgnoreCase);
                    return ((-1 == pos)  && (ti.TaskStatus != TaskStatus.Working));
                });

            // sorting and splitting              
            if (TaskStatus.Done == (statusFilter & TaskStatus.Done)
                || TaskStatus.Error == (statusFilter & TaskStatus.Error))
            {
                // Newest first, with no priority grouping.
                result.Infos.Sort(SortTaskInfobyDescendingDate);
            }
            else
            {
                // Sorted before splitting; RemoveAll keeps the order of the items it keeps, so
                // each priority group stays oldest first.
                result.Infos.Sort(SortTaskInfobyAscendingDate);
                TaskInfoCollection mainDeckInfos = 
                    new TaskInfoCollection();
                TaskInfoCollection secondDeckInfos = 
                    new TaskInfoCollection();
                TaskInfoCollection thirdDeckInfos = 
                    new TaskInfoCollection();

                // Each group starts as a full copy and keeps only its own priority.
                mainDeckInfos.AddRange(result.Infos);
                secondDeckInfos.AddRange(result.Infos);
                thirdDeckInfos.AddRange(result.Infos);

                mainDeckInfos.RemoveAll(ti => ti.PriorityLevel != TaskQueueImport.Data.TaskPriority.High);
                secondDeckInfos.RemoveAll(ti => ti.PriorityLevel != TaskQueueImport.Data.TaskPriority.Medium);
                thirdDeckInfos.RemoveAll(ti => ti.PriorityLevel != TaskQueueImport.Data.TaskPriority.Low);

                // Rebuilt as High, then Medium, then Low. Example: A (oldest, Low), B (High), C
                // (newest, Medium) come out as B, C, A.
                result.Infos.Clear();
                result.Infos.AddRange(mainDeckInfos);
                result.Infos.AddRange(secondDeckInfos);
                result.Infos.AddRange(thirdDeckInfos);
            }

            return result;
        }

        #region "Desingner Stuff"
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
        /// Designer layout: the form starts Minimized with its tray icon visible, and the tray and
        /// menu events are wired here to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TaskQueuePanel));
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.showToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tqList1 = new TaskQueue.Monitor.Controls.TQList();
            this.tqInfo1 = new TaskQueue.Monitor.Controls.TQInfo();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "TaskQueue Panel";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.Click += new System.EventHandler(this.notifyIcon1_Click);
            this.notifyIcon1.DoubleClick += new System.EventHandler(this.notifyIcon1_DoubleClick);
            this.notifyIcon1.MouseClick += new MouseEventHandler(notifyIcon1_MouseClick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
            this.showToolStripMenuItem,
            this.toolStripMenuItem1,
            this.exitToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.contextMenuStrip1.Size = new System.Drawing.Size(104, 54);
            // 
            // showToolStripMenuItem
            // 
            this.showToolStripMenuItem.Name = "showToolStripMenuItem";
            this.showToolStripMenuItem.Size = new System.Drawing.Size(103, 22);
            this.showToolStripMenuItem.Text = "&Show";
            this.showToolStripMenuItem.Click += new EventHandler(showToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(100, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(103, 22);
            this.exitToolStripMenuItem.Text = "&Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // tqList1
            // 
            this.tqList1.AllowDrop = true;
            this.tqList1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.tqList1.BackColor = System.Drawing.Color.Silver;
            
            
            this.tqList1.Location = new System.Drawing.Point(9, 116);
            this.tqList1.Margin = new System.Windows.Forms.Padding(0);
            this.tqList1.Name = "tqList1";
            this.tqList1.Padding = new System.Windows.Forms.Padding(1);
            this.tqList1.Size = new System.Drawing.Size(566, 337);            
            this.tqList1.TabIndex = 0;
          
            // 
            // tqInfo1
            // 
            this.tqInfo1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.tqInfo1.BackColor = System.Drawing.Color.Black;
            this.tqInfo1.Font = new System.Drawing.Font("Tahoma", 22F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.tqInfo1.ForeColor = System.Drawing.Color.White;
            this.tqInfo1.Location = new System.Drawing.Point(12, 12);
            this.tqInfo1.Margin = new System.Windows.Forms.Padding(0);
            this.tqInfo1.MinimumSize = new System.Drawing.Size(0, 90);
            this.tqInfo1.Name = "tqInfo1";
            this.tqInfo1.Padding = new System.Windows.Forms.Padding(90, 10, 20, 5);
            this.tqInfo1.Size = new System.Drawing.Size(563, 90);
            this.tqInfo1.TabIndex = 1;
            // 
            // TaskQueuePanel
            // 
            this.AllowDrop = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(584, 462);
            this.Controls.Add(this.tqList1);
            this.Controls.Add(this.tqInfo1);
            this.DoubleBuffered = true;

            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(600, 350);
            this.Name = "TaskQueuePanel";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TaskQueuePanel";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

    }
}
