/*
 * Shows a task queue's state as a strip of image buttons and keeps that state in step with updates
 * pushed from outside. Each update received through OnNewTaskInfo is stored and then drives the
 * status button, the per-status counters and the running-task line. Clicking the status button
 * suspends or resumes the queue, and clicking the run button raises SyncRequired. The Error, Wait
 * and Done toggles form a status filter, read through GetStatusFilter, and the text box forwards a
 * name filter to the controller. Both events are raised only from this control's own methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Forms;

using TaskQueueImport.Commands;

using TaskQueue.Monitor.Data;

namespace TaskQueue.Monitor.Controls
{
	/// <summary>
	/// Arg of the status event.
	/// </summary>
	public class StatusEventArgs : EventArgs
	{ 
        private TaskQueueStatus taskQueueStatus = TaskQueueStatus.Off;

		public StatusEventArgs(TaskQueueStatus taskQueueStatus)
		{
			this.taskQueueStatus = taskQueueStatus;
		}

        public TaskQueueStatus TaskQueueStatus
		{
			get { return this.taskQueueStatus; }
		}
	}

	/// <summary>
	/// Panel showing the task queue status and task counters.
	/// </summary>
	public class TQInfo : UserControl
	{
		/// <summary>
		/// Created in RegisterController with this control and OnNewTaskInfo as its callback; it
		/// stays null until the control has loaded.
		/// </summary>
		private TaskInfosEventSynchronizer taskInfosEvent = null;
		/// <summary>
		/// Static, so UpdateCurrent calls on every TQInfo instance share one lock.
		/// </summary>
		private static object updateCurrentLocker = new object();

		/// <summary>
		/// Starts as Off, so UpdateCurrent hides the counter buttons until an update reports
		/// another status.
		/// </summary>
		private TaskQueueStatus lastTaskQueueStatus = TaskQueueStatus.Off;
		private TaskQueue.Monitor.Data.TaskInfos taskInfos = new TaskQueue.Monitor.Data.TaskInfos();
		/// <summary>
		/// Set by each UpdateCurrent call and read by GlobalResumedStatus, so it only reflects the
		/// last refresh.
		/// </summary>
		private bool processingTask = false;
		
		/// <summary>
		/// Constructor.
		/// </summary>
        public TQInfo()
        {
            InitializeComponent();
        }

		/// <summary>
		/// OnLoad callback.
		/// </summary>
		/// <param name="e">Event Args.</param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			// The status button is given its placeholder text before the handlers and the
			// controller registration are wired up.
			InitButtons();
            RegisterController();
		}
        
        /// <summary>
        /// Register event on some control.
        /// </summary>
        private void RegisterController()
        {
            btnError.ToggleChanged +=new EventHandler(OnStateFilterErrorChanged); 
            btnWait.ToggleChanged +=new EventHandler(OnStateFilterWaitChanged);
            btnDone.ToggleChanged +=new EventHandler(OnStateFilterDoneChanged);           
            taskInfosEvent = new TaskInfosEventSynchronizer(this,new TaskInfosHandler(OnNewTaskInfo));
            TaskQueueController.Singleton.RegisterDragDrop(this);
        }
        /// <summary>
        /// Callback called when TaskInfos is received.
        /// </summary>
        /// <param name="status"></param>
        /// <param name="tskInfos"></param>
        private void OnNewTaskInfo(TaskQueueStatus status, TaskInfos tskInfos)
        {
          // Compared before the field is overwritten; the comparison decides below whether
          // StatusChanged is raised.
          bool statusChanged = (this.lastTaskQueueStatus != status);
          this.lastTaskQueueStatus = status;
          // The received entries are copied into this control's own list through an array
          // snapshot, so the counters are worked out from this copy.
          taskInfos.Infos.Clear();
          taskInfos.Infos.AddRange(tskInfos.Infos.ToArray());

          //
          // refresh the status button with the received status
          // 
          UpdateStatusButton(this.lastTaskQueueStatus);
		
          //
          // notify to all registered
          //
          if(statusChanged)
            FireStatusChanged(this.lastTaskQueueStatus);          
        }
		
		/// <summary>
		/// Update task count on buttons (error,wait,done).
		/// </summary>
		private void UpdateCurrent()
		{
			// Only Macro entries are counted. With several Working entries, the last one in the
			// list is the one shown on the run button.
			lock(updateCurrentLocker)
			{
    	
				// taks counters
				int waitCount = 0;
				int cancelCount = 0;
				int workCount = 0;
				int errorCount = 0;
				int doneCount = 0;
				
				// current task informations
				TaskInfo workingTaskInfo = null;                
                				
				// tasks count for each status
				foreach(TaskInfo ti in this.taskInfos.Infos)
				{
                    // only show macro
					if(ti.Type != "Macro")
						continue;
                    
					switch(ti.TaskStatus)
					{
						case TaskStatus.Waiting:
							waitCount++;
							break;
						case TaskStatus.Canceled:
							cancelCount++;
							break;
						case TaskStatus.Working:
							workCount++;
							workingTaskInfo = ti;
							break;
						case TaskStatus.Error:
							errorCount++;
							break;
						case TaskStatus.Done:
							doneCount++;
							break;
					}
				}

				// Conditions
				bool switchOff = (this.lastTaskQueueStatus == TaskQueueStatus.Off);
				// A working task counts only if it is a Macro, because other types are skipped
				// before the switch.
				this.processingTask = (null != workingTaskInfo);
                
				TQImageButton[] buttons = new TQImageButton[]{ btnError, btnWait, btnDone, btnRun };
				foreach(TQImageButton button in buttons)
				{
					//
					// Change visibility state depends on the monitor state.
					//
					button.Visible = !switchOff;
				}

				//
				// Display the run button only if there's a current task, and the queue is on.
				//
				this.btnRun.Visible = this.processingTask && !switchOff;
				
				//
				// Current task name and progress.
				// 
				string patientName = string.Empty;
				double taskProgress = 0.0f;
				if(null != workingTaskInfo)
				{
					patientName = workingTaskInfo.PatientName;
					taskProgress = workingTaskInfo.Progress;                    
				}
				
				
				//
				// Update value on button
				//
				InitButton(btnError, IconesProxy.Ko, string.Format("{0}",errorCount), this.btnError.ForeColor, true);
				// The Wait counter covers three statuses. For example, 2 waiting, 1 canceled and 1
				// working display as "4".
				InitButton(btnWait, IconesProxy.Wait, string.Format("{0}",waitCount+cancelCount+workCount), this.btnError.ForeColor, true);
				InitButton(btnDone, IconesProxy.Ok, string.Format("{0}",doneCount), this.btnDone.ForeColor, true);
				// Progress is taken as a fraction and printed as a whole percentage. A patient
				// named Doe with progress 0.456 shows as "Doe (46%)".
				InitButton(btnRun, IconesProxy.Run, string.Format("{0} ({1:0}%)",patientName,taskProgress*100), this.btnRun.ForeColor, true);
			}
		}

		/// <summary>
		/// Give a resumed status of what's appening.
		/// </summary>
		public string ResumedStatus
		{
			get { return this.GlobalResumedStatus; }
		}

		/// <summary>
		/// Get task info where status is Working.
		/// If no task info a new instance of taskinfo is return.
		/// </summary>
		public TaskInfo WorkingTaskInfo
		{
            get
            {
				// Unlike the counters, this looks at tasks of any type and returns the first
				// Working one. It never returns null; when nothing is working, it returns a fresh
				// TaskInfo.
				TaskInfo ti = this.taskInfos.Infos.Find(
					delegate(TaskInfo tempTaskInfo)
					{
						return tempTaskInfo.TaskStatus == TaskStatus.Working;
					});

				return ti == null ? new TaskInfo() : ti;
            }
        }

		/// <summary>
		/// Global status text from the current status.
		/// </summary>
		private string GlobalResumedStatus
		{
			get
			{
				// Suspended and any other status except Off fall through to the "Ready" text.
				// Active shows the run button text only while a task is being processed.
				string str = "TaskQueue is Ready";
				switch(lastTaskQueueStatus)
				{
					case TaskQueueStatus.Active:
                       
                        if(this.processingTask)
                            str = this.btnRun.TextButton;
						break;
					case TaskQueueStatus.Off:
						str = "TaskQueue is Stopped";
						break;
				}
				return str;
			}
		}

		/// <summary>
		/// Initialise the status button.
		/// </summary>
		private void InitButtons()
		{
			InitButton(btnTaskQueueStatus, IconesProxy.Wait, string.Format("TaskQueue is initialising",new object[]{}), Color.Lime, false);
		}

		private TaskQueueStatus TaskQueueStatus
		{
			get { return lastTaskQueueStatus; }
		}
		
	    /// <summary>
	    /// The two gradient brushes are built once per button, the first time useCustomBrush is set
	    /// and none exists yet. They are sized to the button at that moment and are not rebuilt
	    /// later.
	    /// </summary>
	    public static void InitButton(TQImageButton button, Image img, string text, Color imageColor, bool useCustomBrush)
		{
            if(useCustomBrush && button.CustomBrushToggled == null)
            {
                Rectangle rect = new Rectangle(Point.Empty, button.Size);
                Brush toggledBrush = new LinearGradientBrush(rect, Color.FromArgb(97, 186, 233), Color.FromArgb(15, 145, 252), LinearGradientMode.Vertical);
		        Brush brush = new LinearGradientBrush(rect, Color.FromArgb(44, 58, 64), Color.FromArgb(7, 10, 11), LinearGradientMode.Vertical);

                button.CustomBrushToggled = toggledBrush;
                button.CustomBrush = brush;
            }

            button.ImageButton = img;
			button.TextButton = text;
			button.ImageColor = imageColor;
			button.Invalidate();
		}
		
		#region UserControl

		/// <summary>
		/// OnResize callback.
		/// </summary>
		/// <param name="e">Event Args.</param>
		protected override void OnResize (EventArgs e)
		{
			// The whole control is redrawn on every resize, because Draw centres the image on the
			// current height.
			base.OnResize (e);
			this.Invalidate();
		}

		/// <summary>
		/// OnPaintBackground callback
		/// </summary>
		/// <param name="e">Event args</param>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// Both paint callbacks run the full Draw, which fills the client area with BackColor
			// first. That fill makes the background pass redundant with the paint pass.
			this.Draw(e.Graphics);
		}

		/// <summary>
		/// OnPaint callback
		/// </summary>
		/// <param name="e">Event args</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			this.Draw(e.Graphics);
		}
		
		private void Draw(Graphics gfx)
		{
			// clear
			using(Brush b = new SolidBrush(this.BackColor))
				gfx.FillRectangle(b, this.ClientRectangle);

			this.DrawTaskQueueImage(gfx);
			this.DrawTaskQueueInfo(gfx);
			this.DrawFilterIcon(gfx);
		}

		private void DrawTaskQueueImage(Graphics gfx)
		{
			try
			{
				// The icon is centred vertically. With the control's 90 px height and a 48 px
				// image, y is 21. Any exception during drawing is swallowed.
				Image img = IconesProxy.Taskqueue;
				int y = (this.Height - img.Height)/2;
				gfx.DrawImage(img, 0, y);
			}
			catch
			{
			}
		}

        private Color TextColor
        {
            get 
            { 
                Color c = this.ForeColor;
                int alpha = 128;
                // Returns ForeColor at alpha 128, about half opacity.
                return Color.FromArgb(alpha, c);
            }
        }
		/// <summary>
		/// Prepare the info text area.
		/// </summary>
		/// <param name="gfx"></param>
		private void DrawTaskQueueInfo(Graphics gfx)
		{
			// The graphics state is saved and restored in finally, so the quality settings changed
			// here don't leak into later drawing.
			GraphicsState backup = gfx.Save();
			try
			{
				Rectangle rect = this.ClientRectangle;
				rect.X += this.Padding.Left;
				rect.Y += this.Padding.Top;
				rect.Width -= this.Padding.Left + this.Padding.Right+1;
				rect.Height -= this.Padding.Top + this.Padding.Bottom+1;

				gfx.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
				gfx.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
                gfx.SmoothingMode = SmoothingMode.HighQuality;

				StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
				format.Trimming = StringTrimming.EllipsisPath;
				format.Alignment = StringAlignment.Near;
				format.LineAlignment = StringAlignment.Near;
                
				Rectangle bounds = rect;
                Point pt = bounds.Location;
				format.Dispose();
								
			}
			catch
			{
			}
			finally
			{
				gfx.Restore(backup);
			}
		}

		private void DrawFilterIcon(Graphics gfx)
		{
			GraphicsState backup = gfx.Save();
			gfx.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
            gfx.SmoothingMode = SmoothingMode.HighQuality;

            // Draws a magnifier to the left of the filter box. With the box at (429,6) and size
            // 138x22, the square area is 22 px wide, starts at x 404 and has y moved down to 10.
            Rectangle area = new Rectangle(this.tbFilter.Location, this.tbFilter.Size);
			area.Width = area.Height;//make area square
			area.X = area.Left - area.Width - 3;
			area.Y += 4;

			using(Pen p1 = new Pen(Color.DarkGray,1.75f))
			using(Pen p2 = new Pen(Color.DarkGray,2.25f))
			{
				Rectangle rectCircle = area;
				// A 22 px area gives an 8x8 circle placed at its right edge, at x 418. The 5 px
				// handle then runs from (413,23) to the circle's lower left corner at (418,18).
				rectCircle.Height = rectCircle.Height * 2 / 5;//20px high => 8px high
				rectCircle.Width = rectCircle.Height;
				rectCircle.X = area.Right - rectCircle.Width;
			
				gfx.DrawEllipse(p1, rectCircle);

				int offset = 5;
				gfx.DrawLine(p2,
					rectCircle.Left - offset,
					rectCircle.Bottom + offset,
					rectCircle.Left,
					rectCircle.Bottom);
			}
			gfx.Restore(backup);			
		}

		private void OnButtonActivate(object sender, EventArgs e)
		{
			// lastTaskQueueStatus is not changed here. The refresh and the event below therefore
			// carry the status held before Suspend or Resume was called.
			this.lastTaskQueueStatus = this.TaskQueueStatus;

			if(sender == this.btnTaskQueueStatus)
			{
				// Only Active and Suspended trigger a call. Clicking while Off does nothing except
				// refresh the display and raise the event.
				switch(lastTaskQueueStatus)
				{
					case TaskQueueStatus.Active:
						TaskQueueManagement.Suspend(); // -> suspended
						break;
					case TaskQueueStatus.Suspended:
						TaskQueueManagement.Resume(); // -> active
						break;
				}

				UpdateStatusButton(lastTaskQueueStatus);

				// notify listeners with status 
                FireStatusChanged(this.lastTaskQueueStatus);
			}
			else
			{
				// Any other sender wired to this handler, which in the designer is the run button,
				// only raises SyncRequired.
				FireSyncRequired();
			}
		}

		private void UpdateStatusButton(TaskQueueStatus status)
		{
			try
			{
				Image img = default(Image);
				Color imageColor = this.btnTaskQueueStatus.ForeColor;
				string tooltip = string.Empty;

				// The default branch covers Off and any other status, which all show the red stop
				// image.
				switch(status)
				{
					case TaskQueueStatus.Active:
						imageColor = Color.Lime;
						tooltip = "TaskQueue is running";
						img = IconesProxy.Run;
						break;
					case TaskQueueStatus.Suspended:
						imageColor = Color.Orange;
						tooltip = "TaskQueue is suspended";
						img = IconesProxy.Wait;
						break;
					default:
						imageColor = Color.Red;
						tooltip = "TaskQueue is stopped";
						img = IconesProxy.Stop;
						break;
				}
				InitButton(btnTaskQueueStatus, img, tooltip, imageColor, false);
				btnTaskQueueStatus.Invalidate();
								
				UpdateCurrent();
			}
			catch
			{
			}            
		}

		private EventHandler syncRequired = null;
		public event EventHandler SyncRequired
		{
			// Synchronized accessors lock on the instance, so adding and removing handlers from
			// different threads don't interleave.
			[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
				add{ syncRequired += value; }
			[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
				remove { syncRequired -= value; }
		}

		private void FireSyncRequired()
		{
			if(syncRequired == null)
				return;

			try
			{
				// A handler that throws stops the rest of the invocation list, and the exception
				// is discarded here.
				syncRequired(this, new EventArgs());
			}
			catch
			{
			}
		}

		private EventHandler<StatusEventArgs> statusChanged = null;
		public event EventHandler<StatusEventArgs> StatusChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
				add{ statusChanged += value; }
			[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { statusChanged -= value; }
		}

		private void FireStatusChanged(TaskQueueStatus taskQueueStatus)
		{
			if(statusChanged == null)
				return;

			try
			{
				// StatusChanged is raised from OnNewTaskInfo only when the status differs from the
				// previous update. A click on the status button raises it every time.
				statusChanged(this, new StatusEventArgs(taskQueueStatus));
			}
			catch
			{
			}
		}

		private void OnTextChanged(object sender, EventArgs e)
		{
			// Passes each text edit straight to the shared controller. The designer caps the box
			// at 20 characters.
			TaskQueueController.Singleton.Filter = this.tbFilter.Text;
		}

		private void OnStateFilterChanged(object sender, EventArgs e)
		{
        }

        private void OnStateFilterDoneChanged(object sender, EventArgs e)
		{
            // Done and Error can both be on together, but either one switches Wait off. Update
            // then repaints any invalidated area at once.
            if(btnDone.IsToggled)
                btnWait.IsToggled = false;
            this.Update();
        }

        private void OnStateFilterErrorChanged(object sender, EventArgs e)
		{
            if(btnError.IsToggled)
                btnWait.IsToggled = false;           
            this.Update();
        }

        private void OnStateFilterWaitChanged(object sender, EventArgs e)
		{
            // Wait is exclusive: turning it on clears Done and Error. That keeps the filter to
            // either the Wait group or the finished statuses.
            if(btnWait.IsToggled)
            {
                btnDone.IsToggled = false;
                btnError.IsToggled = false;
            }
            this.Update();
        }

        public TaskStatus GetStatusFilter()
        {
			TaskStatus status = TaskStatus.Unknown;
            // Each toggled button ORs in its flags, and an untoggled one ORs status into itself,
            // which changes nothing. With only Wait toggled, the result is Unknown combined with
            // Working, Canceled and Waiting.
            status |= btnDone.IsToggled == true ? TaskStatus.Done : status;
            status |= btnError.IsToggled == true ? TaskStatus.Error : status;
            status |= btnWait.IsToggled == true ? TaskStatus.Working|TaskStatus.Canceled|TaskStatus.Waiting : status;
			return status;
		}
		#endregion

        #region Component Designer generated code
        
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Disposes the designer's component container when called from Dispose(), then lets the
		/// base class release the child controls.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
       

		#region Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.tbFilter = new System.Windows.Forms.TextBox();
            this.btnTaskQueueStatus = new TQImageButton();
            this.btnError = new TQImageButton();
            this.btnWait = new TQImageButton();
            this.btnDone = new TQImageButton();
            this.btnRun = new TQImageButton();
            this.SuspendLayout();
            // 
            // tbFilter
            // 
            this.tbFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.tbFilter.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(224)), ((System.Byte)(224)));
            this.tbFilter.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbFilter.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.tbFilter.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(64)), ((System.Byte)(64)));
            this.tbFilter.Location = new System.Drawing.Point(429, 6);
            this.tbFilter.MaxLength = 20;
            this.tbFilter.Name = "tbFilter";
            this.tbFilter.Size = new System.Drawing.Size(138, 22);
            this.tbFilter.TabIndex = 6;
            this.tbFilter.TextChanged += new System.EventHandler(this.OnTextChanged);
            // 
            // btnTaskQueueStatus
            // 
            this.btnTaskQueueStatus.BackColor = System.Drawing.SystemColors.ControlText;
            this.btnTaskQueueStatus.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnTaskQueueStatus.CustomBrush = null;
            this.btnTaskQueueStatus.CustomBrushToggled = null;
            this.btnTaskQueueStatus.Font = new System.Drawing.Font("Tahoma", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.btnTaskQueueStatus.ForeColor = System.Drawing.Color.White;
            this.btnTaskQueueStatus.ImageButton = null;
            this.btnTaskQueueStatus.ImageColor = System.Drawing.Color.White;
            this.btnTaskQueueStatus.IsPushButton = true;
            this.btnTaskQueueStatus.IsToggled = false;
            this.btnTaskQueueStatus.Location = new System.Drawing.Point(99, 3);
            this.btnTaskQueueStatus.LowOpacity = ((System.Byte)(204));
            this.btnTaskQueueStatus.Margin = new System.Windows.Forms.Padding(0);
            this.btnTaskQueueStatus.Name = "btnTaskQueue";
            this.btnTaskQueueStatus.Size = new System.Drawing.Size(312, 28);
            this.btnTaskQueueStatus.TabIndex = 5;
            this.btnTaskQueueStatus.TextButton = "";
            this.btnTaskQueueStatus.Click += new System.EventHandler(this.OnButtonActivate);
            // 
            // btnError
            // 
            this.btnError.BackColor = System.Drawing.Color.Black;
            this.btnError.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnError.CustomBrush = null;
            this.btnError.CustomBrushToggled = null;
            this.btnError.Font = new System.Drawing.Font("Tahoma", 17F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.btnError.ForeColor = System.Drawing.Color.White;
            this.btnError.ImageButton = null;
            this.btnError.ImageColor = System.Drawing.Color.White;
            this.btnError.IsPushButton = false;
            this.btnError.IsToggled = false;
            this.btnError.Location = new System.Drawing.Point(219, 33);
            this.btnError.LowOpacity = ((System.Byte)(255));
            this.btnError.Margin = new System.Windows.Forms.Padding(0);
            this.btnError.Name = "btnError";
            this.btnError.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.btnError.Size = new System.Drawing.Size(54, 54);
            this.btnError.TabIndex = 0;
            this.btnError.TextButton = "";
            // 
            // btnWait
            // 
            this.btnWait.BackColor = System.Drawing.Color.Black;
            this.btnWait.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnWait.CustomBrush = null;
            this.btnWait.CustomBrushToggled = null;
            this.btnWait.Font = new System.Drawing.Font("Tahoma", 17F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.btnWait.ForeColor = System.Drawing.Color.White;
            this.btnWait.ImageButton = null;
            this.btnWait.ImageColor = System.Drawing.Color.White;
            this.btnWait.IsPushButton = false;
            this.btnWait.IsToggled = true;
            this.btnWait.Location = new System.Drawing.Point(99, 33);
            this.btnWait.LowOpacity = ((System.Byte)(255));
            this.btnWait.Margin = new System.Windows.Forms.Padding(0);
            this.btnWait.Name = "btnWait";
            this.btnWait.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.btnWait.Size = new System.Drawing.Size(54, 54);
            this.btnWait.TabIndex = 1;
            this.btnWait.TextButton = "";
            // 
            // btnDone
            // 
            this.btnDone.BackColor = System.Drawing.Color.Black;
            this.btnDone.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnDone.CustomBrush = null;
            this.btnDone.CustomBrushToggled = null;
            this.btnDone.Font = new System.Drawing.Font("Tahoma", 17F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.btnDone.ForeColor = System.Drawing.Color.White;
            this.btnDone.ImageButton = null;
            this.btnDone.ImageColor = System.Drawing.Color.White;
            this.btnDone.IsPushButton = false;
            this.btnDone.IsToggled = false;
            this.btnDone.Location = new System.Drawing.Point(159, 33);
            this.btnDone.LowOpacity = ((System.Byte)(96));
            this.btnDone.Margin = new System.Windows.Forms.Padding(0);
            this.btnDone.Name = "btnDone";
            this.btnDone.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.btnDone.Size = new System.Drawing.Size(54, 54);
            this.btnDone.TabIndex = 2;
            this.btnDone.TextButton = "";
            // 
            // btnRun
            // 
            this.btnRun.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRun.BackColor = System.Drawing.SystemColors.ControlText;
            this.btnRun.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnRun.CustomBrush = null;
            this.btnRun.CustomBrushToggled = null;
            this.btnRun.Font = new System.Drawing.Font("Tahoma", 17F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.btnRun.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(224)), ((System.Byte)(224)));
            this.btnRun.ImageButton = null;
            this.btnRun.ImageColor = System.Drawing.Color.White;
            this.btnRun.IsPushButton = true;
            this.btnRun.IsToggled = false;
            this.btnRun.Location = new System.Drawing.Point(273, 52);
            this.btnRun.LowOpacity = ((System.Byte)(128));
            this.btnRun.Margin = new System.Windows.Forms.Padding(0);
            this.btnRun.Name = "btnRun";
            this.btnRun.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.btnRun.Size = new System.Drawing.Size(294, 17);
            this.btnRun.TabIndex = 3;
            this.btnRun.TextButton = "";
            this.btnRun.Click += new System.EventHandler(this.OnButtonActivate);
            // 
            // TQInfo
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.tbFilter);
            this.Controls.Add(this.btnTaskQueueStatus);
            this.Controls.Add(this.btnError);
            this.Controls.Add(this.btnWait);
            this.Controls.Add(this.btnDone);
            this.Controls.Add(this.btnRun);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Tahoma", 22F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.ForeColor = System.Drawing.Color.White;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.MinimumSize = new System.Drawing.Size(0, 90);
            this.Name = "TQInfo";
            this.Padding = new System.Windows.Forms.Padding(90, 10, 20, 5);
            this.Size = new System.Drawing.Size(567, 90);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
		#endregion

		/// <summary>
		/// Buttons created and laid out in InitializeComponent. Error, Wait and Done are toggle
		/// filters, while Run and TaskQueueStatus are push buttons with click handlers.
		/// </summary>
		private TQImageButton btnError;
		private TQImageButton btnWait;
		private TQImageButton btnDone;
		private TQImageButton btnRun;
		private TQImageButton btnTaskQueueStatus;
        private TextBox tbFilter;
	}
}
