/*
 * Shows the fields of one queued job, chosen by its Guid, and refreshes them each time a queue
 * update arrives. The constructor stores the id and builds the controls before registering
 * OnNewTaskInfo through a TaskInfosEventSynchronizer, so the handler has both when it runs. Each
 * update writes the job's fields into labeled buttons. It then asks TaskQueueController for the
 * job's dependency ids and fills the list with the matching entries from the same update.
 * OnClosing ends the subscription.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using TaskQueue.Monitor.Controls;
using TaskQueue.Monitor.Data;
using System.Collections.Generic;

namespace TaskQueue.Monitor
{
	/// <summary>
	/// Detail view of one job, refreshed on every queue update.
	/// </summary>
	public class DetailPanel : Form
	{
		/// <summary>
		/// Id of the job this form shows, set once in the constructor and used to pick the job out
		/// of every update.
		/// </summary>
		private Guid Uid;
		/// <summary>
		/// Subscription created in RegisterController and released in OnClosing.
		/// </summary>
		private TaskInfosEventSynchronizer taskInfosEvent;
		private System.ComponentModel.IContainer components;
		private TQList tqList1;
		private TQImageButton tqTaskGuidButton;
		private TQImageButton tqSubTaskButton;
		private TQImageButton tqTaskTypeButton;
		private TQImageButton tqTaskStatusButton;
		private TQImageButton tqTaskErrorButton;
		private TQImageButton tqTaskPatientButton;
		private TQImageButton tqTaskPriorityButton;
		private TQImageButton tqTaskProgressButton;
		private TQImageButton tqTaskDateButton;

		public DetailPanel(Guid uid)
		{
			Uid = uid;
			InitializeComponent();
			RegisterController();
			// This placeholder stays until the first queue update arrives.
			tqTaskGuidButton.TextButton = "Loading... ";
		}

		/// <summary>
		/// Register to the Task infos
		/// </summary>
		private void RegisterController()
		{
			taskInfosEvent = new TaskInfosEventSynchronizer(this, new TaskInfosHandler(OnNewTaskInfo));
		}


		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// Unregistering here stops queue updates from reaching the form after it closes.
			taskInfosEvent.UnRegister();
		}

		private void OnNewTaskInfo(TaskQueueStatus status, TaskInfos taskInfos)
		{
			// Find returns the first entry with this id, or null when the update does not contain
			// the job.
			TaskInfo taskInfo = taskInfos.Infos.Find(ti => ti.Guid == Uid);
			// A job no longer in the queue keeps the values last shown.
			if (taskInfo == null) return;

			tqTaskGuidButton.TextButton = "Id: " + Uid.ToString();
			tqTaskTypeButton.TextButton = "Type: " + taskInfo.Type.ToString();
			tqTaskStatusButton.TextButton = "Status: " + taskInfo.TaskStatus;
			// Progress is a fraction scaled to a whole percent, and the cast truncates: 0.456
			// shows as "45%".
			int progress = (int)(taskInfo.Progress * 100);
			tqTaskProgressButton.TextButton = "Progress: " + progress + "%";
			//it is correct to call this with the ErrorCode argument instead of the ErrorString argument, otherwise non-English clients will have such errors localized twice since the server automatically localizes
			tqTaskErrorButton.TextButton = "Error: " + ErrorCodeUser.GetErrorStringForUser(taskInfo.ErrorCode);
			tqTaskPatientButton.TextButton = "Patient: " + taskInfo.PatientName;
			tqTaskPriorityButton.TextButton = "Priority: " + taskInfo.PriorityLevel;
			tqTaskDateButton.TextButton = "Date: " + taskInfo.Date;

			// Queues a repaint of the form so the new button texts are drawn.
			this.Invalidate();

			TaskInfos dependencies = new TaskInfos();

			// Dependency ids come from the controller rather than from the update, so an id can be
			// listed here even when its job is missing from taskInfos.
			List<Guid> taskDependency = TaskQueueController.Singleton.GetTaskDependency(Uid);

			// The dependency list is only shown when the job has at least one dependency.
			if (taskDependency.Count == 0)
			{
				tqSubTaskButton.TextButton = "Dependencies: None";
				// The early return skips the list refresh, so a list hidden here keeps its old
				// contents until dependencies appear again.
				tqList1.Hide();
				return;
			}

			tqSubTaskButton.TextButton = "Dependencies:";
			// A dependency that is absent from this update's infos is left out of the list.
			dependencies.Infos.AddRange(taskInfos.Infos.FindAll(ti => taskDependency.Contains(ti.Guid)));
			// Comparing t2 to t1 reverses the date order, so the newest dependency comes first.
			dependencies.Infos.Sort((TaskInfo t1, TaskInfo t2) => t2.Date.CompareTo(t1.Date));

			tqList1.Show();
			tqList1.SetTaskList(dependencies);
			tqList1.Invalidate();
		}

		/// <summary>
		/// Disposes the designer's component container when called from Dispose rather than from a
		/// finalizer.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// tqList1 starts hidden and is shown only when an update finds dependencies.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DetailPanel));
			this.tqTaskDateButton = new TaskQueue.Monitor.Controls.TQImageButton();
			this.tqTaskProgressButton = new TaskQueue.Monitor.Controls.TQImageButton();
			this.tqTaskPriorityButton = new TaskQueue.Monitor.Controls.TQImageButton();
			this.tqTaskPatientButton = new TaskQueue.Monitor.Controls.TQImageButton();
			this.tqTaskErrorButton = new TaskQueue.Monitor.Controls.TQImageButton();
			this.tqTaskStatusButton = new TaskQueue.Monitor.Controls.TQImageButton();
			this.tqTaskTypeButton = new TaskQueue.Monitor.Controls.TQImageButton();
			this.tqSubTaskButton = new TaskQueue.Monitor.Controls.TQImageButton();
			this.tqTaskGuidButton = new TaskQueue.Monitor.Controls.TQImageButton();
			this.tqList1 = new TaskQueue.Monitor.Controls.TQList();
			this.SuspendLayout();
			// 
			// tqTaskDateButton
			// 
			this.tqTaskDateButton.BackColor = System.Drawing.Color.Black;
			this.tqTaskDateButton.Cursor = System.Windows.Forms.Cursors.Hand;
			this.tqTaskDateButton.CustomBrush = null;
			this.tqTaskDateButton.CustomBrushToggled = null;
			this.tqTaskDateButton.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tqTaskDateButton.ForeColor = System.Drawing.Color.White;
			this.tqTaskDateButton.ImageButton = null;
			this.tqTaskDateButton.ImageColor = System.Drawing.Color.White;
			this.tqTaskDateButton.IsPushButton = false;
			this.tqTaskDateButton.IsToggled = true;
			this.tqTaskDateButton.Location = new System.Drawing.Point(195, 61);
			this.tqTaskDateButton.LowOpacity = 255;
			this.tqTaskDateButton.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
			this.tqTaskDateButton.Name = "tqTaskDateButton";
			this.tqTaskDateButton.Size = new System.Drawing.Size(249, 27);
			this.tqTaskDateButton.TabIndex = 10;
			this.tqTaskDateButton.TextButton = "";
			// 
			// tqTaskProgressButton
			// 
			this.tqTaskProgressButton.BackColor = System.Drawing.Color.Black;
			this.tqTaskProgressButton.Cursor = System.Windows.Forms.Cursors.Hand;
			this.tqTaskProgressButton.CustomBrush = null;
			this.tqTaskProgressButton.CustomBrushToggled = null;
			this.tqTaskProgressButton.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tqTaskProgressButton.ForeColor = System.Drawing.Color.White;
			this.tqTaskProgressButton.ImageButton = null;
			this.tqTaskProgressButton.ImageColor = System.Drawing.Color.White;
			this.tqTaskProgressButton.IsPushButton = false;
			this.tqTaskProgressButton.IsToggled = true;
			this.tqTaskProgressButton.Location = new System.Drawing.Point(9, 142);
			this.tqTaskProgressButton.LowOpacity = 255;
			this.tqTaskProgressButton.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
			this.tqTaskProgressButton.Name = "tqTaskProgressButton";
			this.tqTaskProgressButton.Size = new System.Drawing.Size(435, 27);
			this.tqTaskProgressButton.TabIndex = 9;
			this.tqTaskProgressButton.TextButton = "";
			// 
			// tqTaskPriorityButton
			// 
			this.tqTaskPriorityButton.BackColor = System.Drawing.Color.Black;
			this.tqTaskPriorityButton.Cursor = System.Windows.Forms.Cursors.Hand;
			this.tqTaskPriorityButton.CustomBrush = null;
			this.tqTaskPriorityButton.CustomBrushToggled = null;
			this.tqTaskPriorityButton.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tqTaskPriorityButton.ForeColor = System.Drawing.Color.White;
			this.tqTaskPriorityButton.ImageButton = null;
			this.tqTaskPriorityButton.ImageColor = System.Drawing.Color.White;
			this.tqTaskPriorityButton.IsPushButton = false;
			this.tqTaskPriorityButton.IsToggled = true;
			this.tqTaskPriorityButton.Location = new System.Drawing.Point(195, 88);
			this.tqTaskPriorityButton.LowOpacity = 255;
			this.tqTaskPriorityButton.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
			this.tqTaskPriorityButton.Name = "tqTaskPriorityButton";
			this.tqTaskPriorityButton.Size = new System.Drawing.Size(249, 27);
			this.tqTaskPriorityButton.TabIndex = 3;
			this.tqTaskPriorityButton.TextButton = "";
			// 
			// tqTaskPatientButton
			// 
			this.tqTaskPatientButton.BackColor = System.Drawing.Color.Black;
			this.tqTaskPatientButton.Cursor = System.Windows.Forms.Cursors.Hand;
			this.tqTaskPatientButton.CustomBrush = null;
			this.tqTaskPatientButton.CustomBrushToggled = null;
			this.tqTaskPatientButton.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tqTaskPatientButton.ForeColor = System.Drawing.Color.White;
			this.tqTaskPatientButton.ImageButton = null;
			this.tqTaskPatientButton.ImageColor = System.Drawing.Color.White;
			this.tqTaskPatientButton.IsPushButton = false;
			this.tqTaskPatientButton.IsToggled = true;
			this.tqTaskPatientButton.Location = new System.Drawing.Point(9, 34);
			this.tqTaskPatientButton.LowOpacity = 255;
			this.tqTaskPatientButton.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
			this.tqTaskPatientButton.Name = "tqTaskPatientButton";
			this.tqTaskPatientButton.Size = new System.Drawing.Size(435, 27);
			this.tqTaskPatientButton.TabIndex = 4;
			this.tqTaskPatientButton.TextButton = "";
			// 
			// tqTaskErrorButton
			// 
			this.tqTaskErrorButton.BackColor = System.Drawing.Color.Black;
			this.tqTaskErrorButton.Cursor = System.Windows.Forms.Cursors.Hand;
			this.tqTaskErrorButton.CustomBrush = null;
			this.tqTaskErrorButton.CustomBrushToggled = null;
			this.tqTaskErrorButton.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tqTaskErrorButton.ForeColor = System.Drawing.Color.White;
			this.tqTaskErrorButton.ImageButton = null;
			this.tqTaskErrorButton.ImageColor = System.Drawing.Color.White;
			this.tqTaskErrorButton.IsPushButton = false;
			this.tqTaskErrorButton.IsToggled = true;
			this.tqTaskErrorButton.Location = new System.Drawing.Point(9, 115);
			this.tqTaskErrorButton.LowOpacity = 255;
			this.tqTaskErrorButton.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
			this.tqTaskErrorButton.Name = "tqTaskErrorButton";
			this.tqTaskErrorButton.Size = new System.Drawing.Size(435, 27);
			this.tqTaskErrorButton.TabIndex = 6;
			this.tqTaskErrorButton.TextButton = "";
			// 
			// tqTaskStatusButton
			// 
			this.tqTaskStatusButton.BackColor = System.Drawing.Color.Black;
			this.tqTaskStatusButton.Cursor = System.Windows.Forms.Cursors.Hand;
			this.tqTaskStatusButton.CustomBrush = null;
			this.tqTaskStatusButton.CustomBrushToggled = null;
			this.tqTaskStatusButton.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tqTaskStatusButton.ForeColor = System.Drawing.Color.White;
			this.tqTaskStatusButton.ImageButton = null;
			this.tqTaskStatusButton.ImageColor = System.Drawing.Color.White;
			this.tqTaskStatusButton.IsPushButton = false;
			this.tqTaskStatusButton.IsToggled = true;
			this.tqTaskStatusButton.Location = new System.Drawing.Point(9, 88);
			this.tqTaskStatusButton.LowOpacity = 255;
			this.tqTaskStatusButton.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
			this.tqTaskStatusButton.Name = "tqTaskStatusButton";
			this.tqTaskStatusButton.Size = new System.Drawing.Size(174, 27);
			this.tqTaskStatusButton.TabIndex = 5;
			this.tqTaskStatusButton.TextButton = "";
			// 
			// tqTaskTypeButton
			// 
			this.tqTaskTypeButton.BackColor = System.Drawing.Color.Black;
			this.tqTaskTypeButton.Cursor = System.Windows.Forms.Cursors.Hand;
			this.tqTaskTypeButton.CustomBrush = null;
			this.tqTaskTypeButton.CustomBrushToggled = null;
			this.tqTaskTypeButton.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tqTaskTypeButton.ForeColor = System.Drawing.Color.White;
			this.tqTaskTypeButton.ImageButton = null;
			this.tqTaskTypeButton.ImageColor = System.Drawing.Color.White;
			this.tqTaskTypeButton.IsPushButton = false;
			this.tqTaskTypeButton.IsToggled = true;
			this.tqTaskTypeButton.Location = new System.Drawing.Point(9, 61);
			this.tqTaskTypeButton.LowOpacity = 255;
			this.tqTaskTypeButton.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
			this.tqTaskTypeButton.Name = "tqTaskTypeButton";
			this.tqTaskTypeButton.Size = new System.Drawing.Size(174, 27);
			this.tqTaskTypeButton.TabIndex = 2;
			this.tqTaskTypeButton.TextButton = "";
			// 
			// tqSubTaskButton
			// 
			this.tqSubTaskButton.BackColor = System.Drawing.Color.Black;
			this.tqSubTaskButton.Cursor = System.Windows.Forms.Cursors.Hand;
			this.tqSubTaskButton.CustomBrush = null;
			this.tqSubTaskButton.CustomBrushToggled = null;
			this.tqSubTaskButton.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tqSubTaskButton.ForeColor = System.Drawing.Color.White;
			this.tqSubTaskButton.ImageButton = null;
			this.tqSubTaskButton.ImageColor = System.Drawing.Color.White;
			this.tqSubTaskButton.IsPushButton = false;
			this.tqSubTaskButton.IsToggled = true;
			this.tqSubTaskButton.Location = new System.Drawing.Point(9, 169);
			this.tqSubTaskButton.LowOpacity = 255;
			this.tqSubTaskButton.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
			this.tqSubTaskButton.Name = "tqSubTaskButton";
			this.tqSubTaskButton.Size = new System.Drawing.Size(435, 26);
			this.tqSubTaskButton.TabIndex = 7;
			this.tqSubTaskButton.TextButton = "";
			// 
			// tqTaskGuidButton
			// 
			this.tqTaskGuidButton.BackColor = System.Drawing.Color.Black;
			this.tqTaskGuidButton.Cursor = System.Windows.Forms.Cursors.Hand;
			this.tqTaskGuidButton.CustomBrush = null;
			this.tqTaskGuidButton.CustomBrushToggled = null;
			this.tqTaskGuidButton.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tqTaskGuidButton.ForeColor = System.Drawing.Color.White;
			this.tqTaskGuidButton.ImageButton = null;
			this.tqTaskGuidButton.ImageColor = System.Drawing.Color.White;
			this.tqTaskGuidButton.IsPushButton = false;
			this.tqTaskGuidButton.IsToggled = true;
			this.tqTaskGuidButton.Location = new System.Drawing.Point(9, 7);
			this.tqTaskGuidButton.LowOpacity = 255;
			this.tqTaskGuidButton.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
			this.tqTaskGuidButton.Name = "tqTaskGuidButton";
			this.tqTaskGuidButton.Size = new System.Drawing.Size(435, 27);
			this.tqTaskGuidButton.TabIndex = 0;
			this.tqTaskGuidButton.TextButton = "";
			// 
			// tqList1
			// 
			this.tqList1.AllowDrop = true;
			this.tqList1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tqList1.BackColor = System.Drawing.Color.Silver;
			this.tqList1.Location = new System.Drawing.Point(9, 204);
			this.tqList1.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
			this.tqList1.Name = "tqList1";
			this.tqList1.Padding = new System.Windows.Forms.Padding(1, 1, 1, 1);
			this.tqList1.Size = new System.Drawing.Size(426, 352);
			this.tqList1.TabIndex = 8;
			this.tqList1.Visible = false;
			// 
			// DetailPanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Black;
			this.ClientSize = new System.Drawing.Size(444, 565);
			this.Controls.Add(this.tqTaskDateButton);
			this.Controls.Add(this.tqTaskProgressButton);
			this.Controls.Add(this.tqTaskPriorityButton);
			this.Controls.Add(this.tqTaskPatientButton);
			this.Controls.Add(this.tqTaskErrorButton);
			this.Controls.Add(this.tqTaskStatusButton);
			this.Controls.Add(this.tqTaskTypeButton);
			this.Controls.Add(this.tqSubTaskButton);
			this.Controls.Add(this.tqTaskGuidButton);
			this.Controls.Add(this.tqList1);
			this.DoubleBuffered = true;
			this.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(460, 300);
			this.Name = "DetailPanel";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Task Details";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
