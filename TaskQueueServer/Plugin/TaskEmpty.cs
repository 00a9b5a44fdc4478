/*
 * Its Process does nothing and raises no events.
 */
namespace TaskQueue.Plugin {

	public class TaskEmpty : TaskBase {

		public override void Process() {
		}
	}
}
