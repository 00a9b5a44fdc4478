/*
 * Each read and write of the cancel flag locks on the instance, so every thread sees the latest
 * value.
 */
namespace TaskQueue.Utils {

	using TaskQueue.Interface.Plugins;
	using SR = System.Runtime;

	public class CancelSync : ICancelable {
		private bool cancel;

		public CancelSync() {}

		#region ICancel Members

		public bool Cancel {
			get { lock(this){ return this.cancel; } }
			set { lock(this){ this.cancel = value; } }
		}
		#endregion
	}
}
