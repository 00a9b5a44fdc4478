/*
 * Draws one row of a task-queue list from the TaskInfo assigned to it: a status icon, the patient
 * name, a small glyph picked by task type, the task date and time, and a child progress bar.
 * Assigning TaskInfo refreshes the progress bar and the context menu items, and each repaint reads
 * the same TaskInfo again. Selection has two modes: with AutoToggle on, clicks flip IsToggled
 * directly; with it off, clicks only raise Toggle and the owner must set IsToggled. Hover and
 * selection together choose the background color. Menu commands and double-click pass the task's
 * Guid to the shared TaskQueueController or start an external viewer found through the registry.
 */
#region Using

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Microsoft.Win32;

using TaskQueue.Monitor.Data;

#endregion

namespace TaskQueue.Monitor.Controls
{
	/// <summary>
	/// Current progression information about task @see TaskInfos
	/// </summary>
	public class TQListItem : UserControl
	{
		public TQListItem()
		{
			// Builds the progress bar and the context menu, which every other member uses, so it
			// must run before anything else touches them.
			InitializeComponent();
		}

		#region TQListItem

		/// <summary>
		/// task status changed
		/// </summary>
		/// <remarks>
		/// Set by online controller
		/// </remarks>
		public event EventHandler Toggle
		{
			// Synchronized locks on this instance, so adding and removing handlers from different
			// threads cannot lose an update to toggleHandler.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.toggleHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.toggleHandler -= value;
			}
		}


		/// <summary>
		/// Starts as a fresh TaskInfo, so the status properties and painting have data to read
		/// before the owner assigns one.
		/// </summary>
		private TaskInfo taskInfo = new TaskInfo();

		/// <summary>
		/// Any exception thrown while invoking is discarded, including the one from invoking with
		/// no subscriber, so mouse handling never fails because of a listener.
		/// </summary>
		private void FireToggle()
		{
			try
			{
				this.toggleHandler(this, new System.EventArgs());
			}
			catch
			{
			}
		}

		/// <summary>
		/// Toggle panel when selected
		/// </summary>
		/// <remarks>
		/// set this property for autonomous list management
		/// if false, you must set IsToggled in consequence
		/// </remarks>
		public bool AutoToggle
		{
			get
			{
				return this.autoToggle;
			}
			set
			{
				this.autoToggle = value;
			}
		}

		/// <summary>
		/// Selection status
		/// </summary>
		/// <remarks>
		/// If AutoToggle is true, you must fire Toggle event
		/// </remarks>
		public bool IsToggled
		{
			get
			{
				return this.isToggled;
			}
			set
			{
				// XOR is true only when the value really changes, so setting the same value again
				// skips the background update.
				bool modified = (this.isToggled ^ value);

				this.isToggled = value;

				if (modified) this.UpdateBackColor();
			}
		}



		/// <summary>
		/// Passes true only when the row is not selected, so opening the menu selects an unselected
		/// row and never deselects a selected one.
		/// </summary>
		private void OnContextStripOpen(object sender, CancelEventArgs e)
		{
			this.UpdateToggleStatus(!this.IsToggled);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			// Hover state is one of the two inputs that UpdateBackColor reads.
			this.isOver = true;
			this.UpdateBackColor();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			this.isOver = false;
			this.UpdateBackColor();
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);

			// toggling
			bool doToggle = (MouseButtons.Left == e.Button);
			// Left click always toggles, but right click toggles only an unselected row: a right
			// click on a selected row leaves it selected.
			doToggle |= (MouseButtons.Right == e.Button) && !this.isToggled;

			this.UpdateToggleStatus(doToggle);
		}

		/// <summary>
		/// In auto mode the row flips its own IsToggled. Otherwise it only raises Toggle, and the
		/// owner decides and writes IsToggled back. A false argument does nothing in either mode.
		/// </summary>
		private void UpdateToggleStatus(bool doToggle)
		{
			if (this.autoToggle)
			{
				if (doToggle)
				{
					this.IsToggled = !this.IsToggled;
				}
			}
			else
			{
				if (doToggle)
				{
					this.FireToggle();
				}
			}
		}

		/// <summary>
		/// An unselected row is Beige under the mouse and White otherwise; a selected row is
		/// LightBlue whether hovered or not.
		/// </summary>
		private void UpdateBackColor()
		{
			Color c = this.isOver ? Color.Beige : Color.White;

			if (this.isToggled)
			{
				c = this.isOver ? Color.LightBlue : Color.LightBlue;
			}

			this.BackColor = c;

			// The progress bar takes the same color so it blends into the row.
			this.progressBar1.BackColor = this.BackColor;
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// Draw fills the whole client area itself and the base painting is never called, so
			// this control paints every pixel of the row.
			Draw(e.Graphics);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Draw(e.Graphics);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Registration with the shared controller waits until the control has loaded, not the
			// constructor.
			TaskQueueController.Singleton.RegisterDragDrop(this);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			// Text widths depend on the client width and on where the progress bar sits, so the
			// whole row is repainted after every resize.
			this.Invalidate();
		}

		public float Progress
		{
			get { return this.progressBar1.Progress; }
		}

		/// <summary>
		/// If true, diplay time instead of current progression
		/// </summary>
		public bool ShowStatus
		{
			get
			{
				// True for finished tasks, whether they ended as Done or as Error.
				bool result = false;

				// done
				result |= (TaskStatus.Done == this.taskInfo.TaskStatus);

				// error
				result |= (TaskStatus.Error == this.taskInfo.TaskStatus);

				return result;
			}
		}

		public TaskInfo TaskInfo
		{
			get { return this.taskInfo; }
			// The setter refreshes the child controls but does not invalidate, so the drawn text
			// and icons change on the next repaint.
			set { this.taskInfo = value; this.UpdateInfos(); }
		}

		private void UpdateInfos()
		{
			this.progressBar1.Progress = (float)this.TaskInfo.Progress;
			this.progressBar1.IsHighLight = this.IsHighLight;

			// The Open item stays disabled; double-click is wired to the same OpenTask handler.
			this.openToolStripMenuItem.Enabled = false;
			// Retry is offered only for errored tasks. Remove is offered only when Type is "Macro"
			// and the task is not Working.
			this.retryToolStripMenuItem.Enabled = (TaskStatus.Error == this.TaskInfo.TaskStatus);
			this.removeToolStripMenuItem.Enabled =
				("Macro" == this.TaskInfo.Type)
				&& (TaskStatus.Working != this.TaskInfo.TaskStatus);

			// For an errored task the label becomes "Retry - Error " followed by the text from
			// ErrorCodeUser; otherwise it is plain "Retry".
			string strError = this.retryToolStripMenuItem.Enabled ?
				string.Format(" - Error {0}", ErrorCodeUser.GetErrorStringForUser(this.TaskInfo.ErrorCode))
				: string.Empty;

			this.retryToolStripMenuItem.Text = string.Format("Retry{0}", strError);
		}

		/// <summary>
		/// true if an error occurs
		/// </summary>
		public bool IsError
		{
			get { return TaskStatus.Error == this.taskInfo.TaskStatus; }
		}

		/// <summary>
		/// true if task working
		/// </summary>
		public bool IsHighLight
		{
			get { return TaskStatus.Working == this.taskInfo.TaskStatus; }
		}

		private Image ImageStatus
		{
			get
			{
				Image image = null;

				// A finished task shows Ko for Error and Ok for Done; an unfinished one shows Run
				// while Working and Wait otherwise.
				if (this.ShowStatus)
				{
					image = this.IsError ? IconesProxy.Ko : IconesProxy.Ok;
				}
				else
				{
					image = this.IsError ? IconesProxy.Ko : this.IsHighLight ? IconesProxy.Run : IconesProxy.Wait;
				}

				return image;
			}
		}

		private Color ImageColor
		{
			get
			{
				// Working is opaque lime and error is opaque red; anything else is black at
				// lowOpacity, an alpha of 96 out of 255.
				Color targetColor = this.IsHighLight ? Color.Lime : (this.IsError ? Color.Red : Color.Black);
				int opacity = this.IsHighLight ? 0xFF : (this.IsError ? 0xFF : this.lowOpacity);

				return Color.FromArgb(opacity, targetColor);
			}
		}

		private Color TextColor
		{
			get
			{
				Color targetColor = this.ForeColor;
				// Text is fully opaque only while the task is working; other rows are drawn faded.
				int opacity = this.IsHighLight ? 0xFF : this.lowOpacity;

				return Color.FromArgb(opacity, targetColor);
			}
		}

		private void Draw(Graphics gfx)
		{
			Size phSize = this.ClientSize;
			int szWidth = phSize.Width;
			int szHeight = this.ClientSize.Height;

			Color clr = this.BackColor;
			using (Brush brsh = new SolidBrush(clr))
			{
				gfx.FillRectangle(brsh, 0, 0, szWidth, szHeight);
			}

			// Order matters: the background fill comes first, so the icon and the text drawn after
			// it stay on top.
			this.DrawIconStatus(gfx);
			this.DrawPatientInfo(gfx);
		}

		private void DrawIconStatus(Graphics gfx)
		{
			int szHeight = this.ClientSize.Height;

			using (ImageAttributes ia = DrawUtils.CreateImageAttributes(this.ImageColor))
			{
				Image imgStatus = this.ImageStatus;
				// The icon is centered vertically with the Ok icon's height: a 16-pixel icon in a
				// 30-pixel row sits at y 7.
				Point ptImg = new Point(this.Padding.Left, (szHeight - IconesProxy.Ok.Height) / 2);
				Rectangle rc = new Rectangle(ptImg, imgStatus.Size);
				gfx.DrawImage(imgStatus, rc, 0, 0, imgStatus.Width, imgStatus.Height, GraphicsUnit.Pixel, ia);
			}
		}

		private delegate void DrawIconCB(Graphics gfx, Rectangle rcImgType);

		private DrawIconCB DrawIcon
		{
			get
			{
				// Any type not listed, "Macro" included, falls through to DrawEmpty, so no glyph
				// is drawn.
				DrawIconCB drawCB = new DrawIconCB(this.DrawEmpty);

				switch (this.taskInfo.Type)
				{
					case "Reconstruction":
						drawCB = new DrawIconCB(this.DrawVolumizerIcon);
						break;
					case "Stitch":
						drawCB = new DrawIconCB(this.DrawStitchIcon);
						break;
					case "Segmentation":
						drawCB = new DrawIconCB(this.DrawSegmentationIcon);
						break;
					case "Registration":
						drawCB = new DrawIconCB(this.DrawRegistrationIcon);
						break;
					case "Publication":
						drawCB = new DrawIconCB(this.DrawPublicationIcon);
						break;
				}

				return drawCB;
			}
		}

		private void DrawPatientInfo(Graphics gfx)
		{
			if (null == this.TaskInfo)
			{
				return;
			}

			// Saving and restoring the state keeps these quality settings from leaking into later
			// drawing on the same Graphics.
			GraphicsState gs = gfx.Save();
			gfx.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
			gfx.InterpolationMode = InterpolationMode.HighQualityBilinear;
			gfx.SmoothingMode = SmoothingMode.HighQuality;

			Image imgStatus = this.ImageStatus;

			int szHeight = this.ClientSize.Height;

			Point ptImg = new Point(this.Padding.Left, (szHeight - IconesProxy.Ok.Height) / 2);

			// Text starts after a second left padding and the icon: with padding 20 and a 16-pixel
			// icon, x = 20 + 20 + 16 = 56.
			ptImg.X += this.Padding.Left + imgStatus.Width;

			// Text stops 10 pixels before the progress bar: with the bar at x 406 and text at x
			// 56, the width is 340.
			int textWidth = this.progressBar1.Location.X - 10 - ptImg.X;
			szHeight--;

			Rectangle rc = new Rectangle(ptImg.X, 0, textWidth, szHeight);

			StringFormat sformat = new StringFormat(StringFormatFlags.NoWrap);
			sformat.Trimming = StringTrimming.EllipsisPath;
			sformat.Alignment = StringAlignment.Near;
			sformat.LineAlignment = StringAlignment.Center;

			// patient name
			Rectangle rcPaint = rc;
			// Leaves 150 pixels for the type glyph and the date, but keeps at least 30: 340 gives
			// a name area of 190, minus the icon width for the name itself.
			rcPaint.Width = Math.Max(30, rc.Width - 150); // reserved space for icon + info
			Rectangle rcName = rcPaint;
			rcName.Width -= imgStatus.Width; // place for icon

			using (Brush brsh = new SolidBrush(this.TextColor))
			{
				gfx.DrawString(this.TaskInfo.PatientName, this.Font, brsh, rcName, sformat);
			}

			// The glyph box is 26 by 26, set against the right edge of the name area and centered
			// vertically.
			Size szImgSource = new Size(0x1A, 0x1A);
			Rectangle rcImgType = rcPaint;
			rcImgType.Width = szImgSource.Width;
			rcImgType.Height = szImgSource.Height;
			rcImgType.X = rcPaint.Right - szImgSource.Width;
			rcImgType.Y = rcPaint.Top + (rcPaint.Height - szImgSource.Height) / 2;
			this.DrawIcon(gfx, rcImgType);

			Rectangle rcInfo = rcPaint;
			sformat.Alignment = StringAlignment.Center;
			sformat.LineAlignment = StringAlignment.Center;

			// The date takes the width left over to the right of the name area: 340 - 190 = 150
			// pixels.
			rcInfo.X += rcInfo.Width;
			rcInfo.Width = Math.Max(0, rc.Width - rcInfo.Width);

			// task date & time
			DateTime dt = this.TaskInfo.Date;
			string strInfo = string.Format("{0} - {1}", dt.ToShortDateString(), dt.ToShortTimeString());
			// The date uses a font two thirds the size of the control's font.
			using (Font ft = new Font(this.Font.FontFamily, this.Font.Size * 0.66f))
			{
				Color c = this.TextColor;
				if (this.IsHighLight)
				{
					// While the task is working, the date's alpha is two thirds of the text alpha,
					// 255 down to 170, so it stays dimmer than the name.
					c = Color.FromArgb((this.TextColor.A * 2) / 3, this.TextColor);
				}

				using (Brush brsh = new SolidBrush(c))
				{
					gfx.DrawString(strInfo, ft, brsh, rcInfo, sformat);
				}
			}
			sformat.Dispose();

			gfx.Restore(gs);
		}

		private void DrawEmpty(Graphics gfx, Rectangle rc)
		{
		}

		private void DrawVolumizerIcon(Graphics gfx, Rectangle rect)
		{
			// Each glyph shrinks its box first and draws nothing if the result is empty; a
			// 26-pixel box becomes 16 pixels here.
			rect.Inflate(-5, -5);

			if (rect.IsEmpty)
			{
				return;
			}

			GraphicsState gs = gfx.Save();
			gfx.InterpolationMode = InterpolationMode.HighQualityBicubic;

			using (Pen pen = new Pen(this.TextColor, 1.75f))
			{
				gfx.DrawEllipse(pen, rect);
			}

			gfx.Restore(gs);
		}

		private void DrawStitchIcon(Graphics gfx, Rectangle rect)
		{
			rect.Inflate(-2, -2);

			Rectangle rcBall = rect;
			// Three circles, each half the box width, form a triangle. With a 26-pixel box shrunk
			// to 22, each ball is 11 pixels.
			int szBall = rcBall.Width / 2;
			rcBall.Width = szBall;

			if (rcBall.IsEmpty)
			{
				return;
			}

			GraphicsState gs = gfx.Save();
			gfx.InterpolationMode = InterpolationMode.HighQualityBicubic;
			using (Pen pen = new Pen(this.TextColor, 1.6f))
			{
				rcBall.Height = rcBall.Width;
				rcBall.X = rect.Left;
				rcBall.Y = rect.Bottom - rcBall.Height;
				gfx.DrawEllipse(pen, rcBall);

				rcBall.X += rcBall.Width;
				gfx.DrawEllipse(pen, rcBall);

				rcBall.X -= (int)Math.Floor(rcBall.Width / 2.0);
				// The vertical offset for the top ball is floor(2 * 11 * cos 60°) - 1 = 10 pixels,
				// and it is moved left by floor(11 / 2) = 5, centering it over the two bottom
				// balls.
				double dist = Math.Floor(2 * szBall * Math.Cos(Math.PI / 3.0)) - 1;
				rcBall.Y -= (int)dist;
				gfx.DrawEllipse(pen, rcBall);
			}
			gfx.Restore(gs);
		}

		private void DrawSegmentationIcon(Graphics gfx, Rectangle rect)
		{
			rect.Inflate(-5, -5);

			if (rect.IsEmpty)
			{
				return;
			}

			GraphicsState gs = gfx.Save();
			gfx.InterpolationMode = InterpolationMode.HighQualityBicubic;

			using (Pen pen = new Pen(this.TextColor, 1.25f))
			{
				const int nInflate = -3;

				// Draws three concentric circles, each 3 pixels smaller on every side: a 16-pixel
				// box gives diameters 16, 10 and 4.
				for (int i = 0; i < 3; i++)
				{
					gfx.DrawEllipse(pen, rect);
					rect.Inflate(nInflate, nInflate);
				}
			}

			gfx.Restore(gs);
		}

		private void DrawRegistrationIcon(Graphics gfx, Rectangle rect)
		{
			rect.Inflate(-5, -5);

			if (rect.IsEmpty)
			{
				return;
			}

			GraphicsState gs = gfx.Save();
			gfx.InterpolationMode = InterpolationMode.HighQualityBicubic;

			using (Pen pen = new Pen(this.TextColor, 1.25f))
			{
				PointF p1 = System.Drawing.PointF.Empty;
				PointF p2 = System.Drawing.PointF.Empty;

				// GDI+ measures angles clockwise, so a sweep from 0 to 180 is the lower half. A
				// line closes it across the middle; the second copy is shifted right 2 and up 2
				// and sweeps the upper half.
				gfx.DrawArc(pen, rect, 0, 180);

				p1.X = rect.Left;
				p1.Y = rect.Top + rect.Height * 0.5f;

				p2.X = rect.Right;
				p2.Y = rect.Top + rect.Height * 0.5f;
				gfx.DrawLine(pen, p1, p2);

				rect.Offset(2, -2);
				gfx.DrawArc(pen, rect, 0, -180);

				p1.X = rect.Left;
				p1.Y = rect.Top + rect.Height * 0.5f;

				p2.X = rect.Right;
				p2.Y = rect.Top + rect.Height * 0.5f;
				gfx.DrawLine(pen, p1, p2);
			}

			gfx.Restore(gs);
		}

		private void DrawPublicationIcon(Graphics gfx, Rectangle rect)
		{
			rect.Inflate(-5, -5);

			if (rect.IsEmpty)
			{
				return;
			}

			GraphicsState gs = gfx.Save();
			gfx.InterpolationMode = InterpolationMode.HighQualityBicubic;

			using (Pen pen = new Pen(this.TextColor, 1.6f))
			{
				// The body covers the lower four fifths of the box, and the tab covers the right
				// quarter of the top fifth: in 16 pixels, the body starts 3 down and is 13 high,
				// and the tab is 4 wide and 3 high.
				gfx.DrawRectangle(pen, rect.Left, rect.Top + rect.Height / 5,
					rect.Width, rect.Height - (rect.Height / 5));
				gfx.DrawRectangle(pen, rect.Right - (rect.Width / 4), rect.Top,
					rect.Width / 4, (rect.Height / 5));
			}
			gfx.Restore(gs);
		}

		#endregion

		/// <summary>
		/// Release the resources used by a Component
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			// The components container is disposed only on explicit disposal, not from a
			// finalizer.
			if (disposing)
			{
				if (null != this.components)
				{
					this.components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		#region Designer

		private bool isOver = false;
		private bool isToggled = false;
		private bool autoToggle = false;

		private System.EventHandler toggleHandler;

		private System.ComponentModel.IContainer components;
		private TQProgress progressBar1;
		private ContextMenuStrip contextMenuStrip1;
		private ToolStripMenuItem openToolStripMenuItem;
		private ToolStripMenuItem retryToolStripMenuItem;
		private ToolStripMenuItem removeToolStripMenuItem;
		private ToolStripMenuItem detailToolStripMenuItem;
		/// <summary>
		/// Alpha used for rows whose task is not working: 0x60, which is 96.
		/// </summary>
		private int lowOpacity = 0x60;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.retryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.removeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.detailToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.progressBar1 = new TaskQueue.Monitor.Controls.TQProgress();
			this.contextMenuStrip1.SuspendLayout();
			this.SuspendLayout();
			//
			// contextMenuStrip1
			//
			this.contextMenuStrip1.DropShadowEnabled = false;
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem,
            this.retryToolStripMenuItem,
            this.removeToolStripMenuItem,
            this.detailToolStripMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.contextMenuStrip1.ShowItemToolTips = false;
			this.contextMenuStrip1.Size = new System.Drawing.Size(145, 92);
			this.contextMenuStrip1.Text = "Task";
			this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.OnContextStripOpen);
			//
			// openToolStripMenuItem
			//
			this.openToolStripMenuItem.Name = "openToolStripMenuItem";
			this.openToolStripMenuItem.Size = new System.Drawing.Size(144, 22);
			this.openToolStripMenuItem.Text = "&Open";
			this.openToolStripMenuItem.Visible = false;
			this.openToolStripMenuItem.Click += new System.EventHandler(this.OnTaskOpen);
			//
			// retryToolStripMenuItem
			//
			this.retryToolStripMenuItem.Name = "retryToolStripMenuItem";
			this.retryToolStripMenuItem.Size = new System.Drawing.Size(144, 22);
			this.retryToolStripMenuItem.Text = "Re&try";
			this.retryToolStripMenuItem.Click += new System.EventHandler(this.OnTaskRetry);
			//
			// removeToolStripMenuItem
			//
			this.removeToolStripMenuItem.Name = "removeToolStripMenuItem";
			this.removeToolStripMenuItem.Size = new System.Drawing.Size(144, 22);
			this.removeToolStripMenuItem.Text = "&Remove Task";
			this.removeToolStripMenuItem.Click += new System.EventHandler(this.OnTaskRemove);
			//
			// detailToolStripMenuItem
			//
			this.detailToolStripMenuItem.Name = "detailToolStripMenuItem";
			this.detailToolStripMenuItem.Size = new System.Drawing.Size(144, 22);
			this.detailToolStripMenuItem.Text = "&Detail Task";
			this.detailToolStripMenuItem.Click += new System.EventHandler(this.OnTaskDetail);
			//
			// progressBar1
			//
			this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Right));
			this.progressBar1.BackColor = System.Drawing.Color.White;
			this.progressBar1.ForeColor = System.Drawing.Color.Lime;
			this.progressBar1.IsHighLight = false;
			this.progressBar1.Location = new System.Drawing.Point(406, 8);
			this.progressBar1.Margin = new System.Windows.Forms.Padding(0);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Progress = 1F;
			this.progressBar1.Size = new System.Drawing.Size(74, 14);
			this.progressBar1.TabIndex = 0;
			//
			// TQListItem
			//
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.Color.Black;
			this.ContextMenuStrip = this.contextMenuStrip1;
			this.Controls.Add(this.progressBar1);
			this.Cursor = System.Windows.Forms.Cursors.Hand;
			this.DoubleBuffered = true;
			this.Font = new System.Drawing.Font("Tahoma", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.ForeColor = System.Drawing.Color.White;
			this.Margin = new System.Windows.Forms.Padding(0);
			this.MinimumSize = new System.Drawing.Size(400, 30);
			this.Name = "TQListItem";
			this.Padding = new System.Windows.Forms.Padding(20, 0, 20, 0);
			this.Size = new System.Drawing.Size(500, 30);
			this.DoubleClick += new System.EventHandler(this.OnTaskOpen);
			this.contextMenuStrip1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void OnTaskOpen(object sender, EventArgs e)
		{
			this.OpenTask();
		}

		private void OnTaskRetry(object sender, EventArgs e)
		{
			// The retry and remove commands only forward the task's Guid; the controller does the
			// work.
			TaskQueueController.Singleton.TaskResume(this.TaskInfo.Guid);
		}

		private void OnTaskRemove(object sender, EventArgs e)
		{
			TaskQueueController.Singleton.TaskRemove(this.TaskInfo.Guid);
		}

		private void OnTaskDetail(object sender, EventArgs e)
		{
			DetailPanel dlg = new DetailPanel(this.TaskInfo.Guid);
			dlg.ShowDialog();
			// A dialog shown modally is not disposed by closing it.
			dlg.Dispose();
			dlg = null;
		}

		private void OpenTask()
		{
			// Only Done tasks open. The type then chooses the viewer, and any other type does
			// nothing.
			if (TaskStatus.Done != this.TaskInfo.TaskStatus)
			{
				return;
			}

			string pluginOutputPath = TaskQueueController.Singleton.GetTaskOutputPath(this.TaskInfo.Guid);

			switch (this.TaskInfo.Type)
			{
				case "Reconstruction":
				case "Stitch":
					this.Open3DModule(pluginOutputPath);
					break;

				case "Segmentation":
				case "Registration":
					this.Open3DMesh(pluginOutputPath);
					break;
			}
		}

		private void Open3DModule(string pluginOutputPath)
		{
			// Reads the install directory and the executable from this machine-wide key. If the
			// key is missing, nothing happens; if either value is empty, the user is told the
			// application is not installed.
			RegistryKey local = Registry.LocalMachine;

			try
			{
				RegistryKey moduleKey = local.OpenSubKey(@"Software\Classes\Trophy\3D Visualization Application", false);

				if (null != moduleKey)
				{
					string strDir = (string)moduleKey.GetValue("InstallDir") ?? string.Empty;
					string strTargetPath = (string)moduleKey.GetValue("Target") ?? string.Empty;

					moduleKey.Close();

					// check version custom 1 state
					if ((string.Empty != strDir) && (string.Empty != strTargetPath))
					{
						// check input dir
						DirectoryInfo dirInfo = new DirectoryInfo(pluginOutputPath);
						if (dirInfo.Exists)
						{
							// find DCM search list
							FileInfo[] fileInfos = dirInfo.GetFiles("*.dcm");

							if (fileInfos.Length > 0)
							{
								// Starts the executable on the first .dcm file returned from the
								// output folder, quoted so paths with spaces survive, with the
								// install directory as the working directory.
								ProcessStartInfo psi = new ProcessStartInfo(strTargetPath);

								string strFile = fileInfos[0].FullName;

								psi.Arguments = string.Format("\"{0}\"", strFile);
								psi.WorkingDirectory = strDir;

								Process.Start(psi);
							}
							else
							{
								MessageBox.Show(string.Format("Open: no DCM file found in {0}", dirInfo.FullName), "Warning");
							}
						}
						else
						{
							MessageBox.Show(string.Format("Open: Volume {0} not found", dirInfo.FullName), "Warning");
						}
					}
					else
					{
						MessageBox.Show("Open: 3D Visualization Application not installed", "Warning");
					}
				}
			}
			catch (Exception ex)
			{
				// The user is told why the task does not open.
				MessageBox.Show(string.Format("Open: {0}", ex.Message), "Warning");
			}
			finally
			{
				// Closed in finally, so the handle is released on every path, including after an
				// exception has been shown.
				local.Close();
			}
		}

		/// <summary>
		/// Follows the same steps as Open3DModule, with another registry key and other wording in
		/// its messages.
		/// </summary>
		private void Open3DMesh(string pluginOutputPath)
		{
			RegistryKey local = Registry.LocalMachine;

			try
			{
				RegistryKey moduleKey = local.OpenSubKey(@"Software\Classes\Trophy\3D Mesh Application", false);

				if (null != moduleKey)
				{
					string strDir = (string)moduleKey.GetValue("InstallDir") ?? string.Empty;
					string strTargetPath = (string)moduleKey.GetValue("Target") ?? string.Empty;

					moduleKey.Close();

					// check version custom 1 state
					if ((string.Empty != strDir) && (string.Empty != strTargetPath))
					{
						// check input dir
						DirectoryInfo dirInfo = new DirectoryInfo(pluginOutputPath);
						if (dirInfo.Exists)
						{
							// find DCM search list
							FileInfo[] fileInfos = dirInfo.GetFiles("*.dcm");

							if (fileInfos.Length > 0)
							{
								ProcessStartInfo psi = new ProcessStartInfo(strTargetPath);

								string strFile = fileInfos[0].FullName;

								psi.Arguments = string.Format("\"{0}\"", strFile);
								psi.WorkingDirectory = strDir;

								Process.Start(psi);
							}
							else
							{
								MessageBox.Show(string.Format("Open: no DCM file found in {0}", dirInfo.FullName), "Warning");
							}
						}
						else
						{
							MessageBox.Show(string.Format("Open: Mesh {0} not found", dirInfo.FullName), "Warning");
						}
					}
					else
					{
						MessageBox.Show("Open: 3D Mesh Application not installed", "Warning");
					}
				}
			}
			catch (Exception ex)
			{
				// The user is told why the task does not open.
				MessageBox.Show(string.Format("Open: {0}", ex.Message), "Warning");
			}
			finally
			{
				local.Close();
			}
		}
	}
}
