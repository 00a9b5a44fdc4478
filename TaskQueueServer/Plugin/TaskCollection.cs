/*
 * A plain list that TaskChain uses to keep its ordered tasks.
 */
namespace TaskQueue.Plugin {
	using TaskQueue.Interface.Plugins;

	public class TaskCollection : System.Collections.Generic.List<ITask> {

	}
}
