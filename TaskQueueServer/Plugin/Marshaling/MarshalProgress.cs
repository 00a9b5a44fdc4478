/*
 * Hands a progress handler across application domains by reference. Create returns a delegate
 * bound to a wrapper object, and any exception the wrapped handler throws is dropped there rather
 * than reaching the caller.
 */
namespace TaskQueue.Plugin.Marshaling {

	using TaskQueue.Interface.Plugins;
	using SR = System.Runtime;

	public class MarshalProgress : System.MarshalByRefObject {
		private ProgressHandler client;

		public static ProgressHandler Create(ProgressHandler client) {
			return new ProgressHandler(new MarshalProgress(client).OnPluginProgress);
		}
	
		private MarshalProgress(ProgressHandler client) {
			this.client = client;
		}
		
		public void OnPluginProgress(IProgress sender, ProgressEventArgs args) {
			try {
				if(null != client) {
					client(sender, args);
				}
			} catch(System.Exception) {
			}
		}
	}
}
