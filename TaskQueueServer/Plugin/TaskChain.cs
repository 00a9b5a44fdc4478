namespace TaskQueue.Plugin {
	using System;
	using TaskQueue.Interface;
	using TaskQueue.Interface.Plugins;

	/// <summary>
	/// Runs its tasks in order. An exception from one task ends the chain in error and reaches the
	/// caller; the later tasks do not run.
	/// </summary>
	public class TaskChain : TaskBase {
		private TaskCollection tasks = new TaskCollection();
		private double currentProgress;
		private int currentTaskId;
		
		public TaskChain() {}

		public override void Process() {
			FireStatusChanged(TaskStatusInternal.Starting);
			this.currentTaskId = 0;
			foreach(ITask task in this.tasks) {
				try {
					this.currentProgress = 0;
					task.Process();
					// Cancellation is checked only after a task returns, so the running task
					// finishes first.
					if(this.Cancel) {
						break;
					}
				}
				catch {
					FireStatusChanged(TaskStatusInternal.Error);
					throw;
				}
				finally {
					this.currentTaskId++;
				}
			}
			FireStatusChanged(this.Cancel ? TaskStatusInternal.Canceled : TaskStatusInternal.Done);
		}
		
		private void BubbleProgress() {
			// Overall progress is (finished tasks plus the current fraction) over the count. The
			// 2nd of 4 tasks at 0.5 gives 0.375.
			this.FireProgress((this.currentTaskId+this.currentProgress)/this.tasks.Count);
		}

		public void AddTask(ITask task) {
			if(null == task) {
				return;
			}
			
			//can not add cyclically: neither itself nor a chain that already holds it
			if(object.ReferenceEquals(this, task) || (task is TaskChain && ((TaskChain)task).Exists(this))) {
				return;
			}

			if(!this.Exists(task)) {
				task.Progress += new ProgressHandler(this.OnTaskProgress);
				this.tasks.Add(task);
			}
		}

		private void OnTaskProgress(IProgress sender, ProgressEventArgs args) {
			this.currentProgress = args.Progress;
			// Passes the chain's cancel flag down to the child through the event arguments.
			args.Cancel.Cancel = this.Cancel;
			this.BubbleProgress();
		}

		/// <summary>
		/// Searches nested chains recursively, so the same task is never added twice anywhere in
		/// the tree.
		/// </summary>
		private bool Exists(ITask task) {
			task = task == null ? TaskBase.Empty : task;
			bool exists = this.tasks.Contains(task);
			if(!exists) {
				foreach(ITask _task in this.tasks) {
					if(_task is TaskChain) {
						TaskChain taskChain = _task as TaskChain;
						exists = taskChain.Exists(task);
					}
					if(exists) {
						break;
					}
				}
			}
			return exists;
		}
	}

	public class TaskMacro : TaskChain {
		public TaskMacro() {}
	}
}
