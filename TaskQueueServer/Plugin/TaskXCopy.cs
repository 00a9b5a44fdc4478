/*
 * Does no copying: it reports Starting, then full progress, then Done.
 */
namespace TaskQueue.Plugin {
	using TaskQueue.Interface;
	using TaskQueue.Interface.Plugins;

	public class TaskXCopy : TaskBase {

		public override void Process() {
			FireStatusChanged(TaskStatusInternal.Starting);

			FireProgress(1.0);
			FireStatusChanged(TaskStatusInternal.Done);
		}
	}
}
