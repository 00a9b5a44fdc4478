/*
 * Defines the task exception types and the abstract base class for plugin tasks. TaskBase keeps
 * one delegate field per event, and each Fire helper invokes that delegate only when it is
 * non-null. Cancellation lives in a CancelSync reached through Cancel. Subclasses do their work in
 * Process: they check Cancel themselves and report Starting, Working, Done or Error through the
 * helpers.
 */
namespace TaskQueue.Plugin {
	using TaskQueue.Interface;
	using TaskQueue.Interface.Plugins;
	using TaskQueue.Utils;
	

	[System.Serializable]
	public class TaskException : System.Exception, System.Runtime.Serialization.ISerializable
	{
		/// <summary>
		/// This error number travels beside the message. It is stored in the serialization data
		/// under the key ErrorCode.
		/// </summary>
		private int errorCode;

		public TaskException() : base() {}
		public TaskException(string message, int errorCode) : base(message)
		{
			this.errorCode = errorCode;
		}
		public int ErrorCode {
			get { return errorCode; }
			set { errorCode = value; }
		}

		/// <summary>
		/// This constructor runs during deserialization. It must read the same ErrorCode key that
		/// GetObjectData writes, because GetInt32 throws when the key is missing.
		/// </summary>
		protected
			TaskException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base (info, context)
		{
			if (info != null)
			{
				ErrorCode	= info.GetInt32("ErrorCode");
			}
		}

		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		public
			override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			// The base data goes in first, so the message and stack trace travel with the error
			// code.
			base.GetObjectData (info, context);

			if (info != null)
			{
				info.AddValue("ErrorCode", ErrorCode);
			}
		}
	}

	/// <summary>
	/// A task that ended because its cancel was asked for.
	/// </summary>
	[System.Serializable]
	public class CancelTaskException : TaskException
	{
		public CancelTaskException(string message, int errorCode) : base(message, errorCode) {}
		protected CancelTaskException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base (info, context) {}
	}
	
	public abstract class TaskBase : System.MarshalByRefObject, ITask {

		/// <summary>
		/// Holds the raw parameter text. TaskFactory sets it from the creation arguments, and it
		/// stays empty until then.
		/// </summary>
		private string param = string.Empty;

		/// <summary>
		/// Each task owns its own flag. TaskChain reads it through Cancel and copies it into the
		/// cancel object carried by each progress event.
		/// </summary>
		private CancelSync cancelSync = new CancelSync();
		
		private ProgressHandler progress;
		private StatusHandler	status;
		private ResultHandler	result;
		private LogHandler		log;

		/// <summary>
		/// Each read builds a new no-op task, so two reads never return the same reference.
		/// </summary>
		public static ITask Empty {
			get {return new TaskEmpty();}
		}

		public string Params {
			get { return this.param; }
			set { this.param = value; }
		}
		
		/// <summary>
		/// Every progress report also raises Working status, but only when a progress handler is
		/// attached. Without one, no status is sent either.
		/// </summary>
		public void FireProgress(double progress) {
			if(null == this.progress) {
				return;
			}
			try {
				if(null != this.progress) {
					this.progress(this, new ProgressEventArgs(progress, this));
					this.FireStatusChanged(TaskStatusInternal.Working);
				}
			}
			catch {}
		}

		/// <summary>
		/// Exceptions from status handlers are caught and discarded, so a failing subscriber does
		/// not abort the task's own work.
		/// </summary>
		protected void FireStatusChanged(TaskStatusInternal status) {
			try {
				if(null != this.status) {
					this.status(this, new TaskStatusEventArgs(status));
				}
			}
			catch {}
		}

		protected void FireResult() {
			try {
				if(null != this.result) {
					this.result(this, new ResultEventArgs());
				}
			}
			catch {}
		}
		
		protected void FireLog(LogLevel logLevel, string message) {
			try {
				if(null != this.log) {
					this.log(this, new LogEventArgs(logLevel, message));
				}
			}
			catch {}
		}
		
		/// <summary>
		/// This sleep blocks the calling thread and does not look at Cancel, so a cancel request
		/// waits until the sleep ends.
		/// </summary>
		protected void Yield(int milliseconds) {
			System.Threading.Thread.Sleep(milliseconds);
		}

		#region ITask Members

		/// <summary>
		/// Synchronized accessors lock on this instance, so concurrent adds and removes cannot
		/// overwrite each other's delegate.
		/// </summary>
		public event ProgressHandler Progress {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { this.progress = (ProgressHandler) System.Delegate.Combine(this.progress, value); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { this.progress = (ProgressHandler) System.Delegate.Remove(this.progress, value); }
		}

		/// <summary>
		/// Only setting true raises Canceling. Clearing the flag raises no status.
		/// </summary>
		public bool Cancel {
			get { return this.cancelSync.Cancel; }
			set {
				this.cancelSync.Cancel = value;
				if(this.cancelSync.Cancel) {
					this.FireStatusChanged(TaskStatusInternal.Canceling);
				}
			}
		}

		public event StatusHandler Status {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { this.status = (StatusHandler) System.Delegate.Combine(this.status, value); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { this.status = (StatusHandler) System.Delegate.Remove(this.status, value); }
		}

		public event ResultHandler Result {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { this.result = (ResultHandler) System.Delegate.Combine(this.result, value); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { this.result = (ResultHandler) System.Delegate.Remove(this.result, value); }
		}

		public event LogHandler Log {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { this.log = (LogHandler) System.Delegate.Combine(this.log, value); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { this.log = (LogHandler) System.Delegate.Remove(this.log, value); }
		}
		
		#endregion
		
		#region ITask Members
		
		/// <summary>
		/// Subclasses do their work here, report through the Fire helpers and check Cancel
		/// themselves.
		/// </summary>
		public abstract void Process();
		
		#endregion
	}
}
