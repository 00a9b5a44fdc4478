/*
 * Builds one macro task over task ids that callers add beforehand through AddDependency or
 * AddDependencies. The base class's Process then runs ProcessMacro once. That method creates the
 * macro row at high priority and replies with its key as serialized Task XML.
 */
using System;
using System.Collections.Generic;
using TaskQueue.Response;
using TaskQueueDatabase;

namespace TaskQueue.Requests
{
	public class RequestMacro : TaskRequestBase
	{
		protected override ProcessCommand ProcessCommand
		{
			get { return new ProcessCommand( ProcessMacro ); }
		}

		private List<Guid> taskDependencies = new List<Guid>();

		public void AddDependency( Guid taskId )
		{
			taskDependencies.Add( taskId );
		}

		public void AddDependencies( List< Guid > tasksId )
		{
			// A null list adds nothing.
			tasksId = tasksId ?? new List< Guid >();

			taskDependencies.AddRange( tasksId.ToArray() );
		}

		public string ProcessMacro()
		{
			string ret = "RequestMacro fails";

			try
			{
				tabletypeTaskTableTask macro = Schema.CreateMacroTask( taskDependencies, taskpriorityenum.High );
				var task = new Task();
				task.TaskId = macro.Key;

				ret = ResponseBuilder< Task >.Serialize( "taskqueue" , task );
			}
			catch { /* ret remains "RequestMacro fails" */ }

			return ret;
		}
	}
}
