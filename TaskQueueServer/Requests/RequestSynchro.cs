/*
 * Orders two requests so that the second one's task runs after the first. ProcessSynchro processes
 * both requests, reads one task id from each XML reply and records in the schema that the next
 * task depends on the previous one. It replies with the next task's key.
 */
using TaskQueue.Response;
using TaskQueueDatabase;

namespace TaskQueue.Requests
{
	public class RequestSynchro : TaskRequestBase
	{
		protected override ProcessCommand ProcessCommand
		{
			get { return new ProcessCommand( ProcessSynchro ); }
		}

		private IRequest prev = null;
		private IRequest next = null;

		public RequestSynchro(IRequest prev, IRequest next)
		{
			this.prev = prev;
			this.next = next;
		}

		public string ProcessSynchro()
		{
			string ret = "RequestSynchro fails";
			try
			{
				var listPrev = new System.Collections.Generic.List<System.Guid>();

				// Both requests are processed in prev, next order. TaskRequestBase caches its
				// first reply, so requests of that kind run their command only once, even when
				// processed again later.
				string prevRespXml = prev.Process( string.Empty );
				string nextRespXml = next.Process( string.Empty );

				System.Guid prevTaskId = TaskRequestBase.GetSingleTaskId( prevRespXml );
				System.Guid nextTaskId = TaskRequestBase.GetSingleTaskId( nextRespXml );

				TaskQueueDatabase.tabletypeTaskTableTask prevTask = Schema.FindTask( prevTaskId );
				TaskQueueDatabase.tabletypeTaskTableTask nextTask = Schema.FindTask( nextTaskId );

				listPrev.Add( prevTaskId );

				// Add Constraint to be sure than nextTask will be ran after prevTask
				Schema.AddTaskDepend( nextTask , listPrev , true );

				var task = new Task();
				task.TaskId = nextTask.Key;

				ret = ResponseBuilder< Task >.Serialize( "taskqueue" , task );
			}
			catch { /* ret remains "RequestSynchro fails" */ }

			return ret;
		}
	}
}
