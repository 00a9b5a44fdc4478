/*
 * Defines event payloads that identify a task by its Guid. The modification payload also carries a
 * TableName value, which is resolved through the static import of TaskQueueSchemaSerializer.
 */
using System;

namespace TaskQueue.Database
{
	using static TaskQueueSchemaSerializer;

	public class TaskCreatedEventArgs : EventArgs
	{
		public Guid TaskId
		{
			get { return taskId; }
		}

		private Guid taskId = Guid.Empty;

        public TaskCreatedEventArgs(Guid taskId)
		{
            this.taskId = taskId;
		}
	}

	public class TaskModifiedEventArgs : EventArgs
	{
		public Guid TaskId
		{
			get { return taskId; }
		}

		public TableName Tables
		{
			get { return tables; }
		}

        private Guid taskId = Guid.Empty;

		/// <summary>
		/// The constructor always replaces this initial value.
		/// </summary>
		private TableName tables = TableName.Task;

		public TaskModifiedEventArgs(Guid taskId, TableName tables)
		{
			this.taskId = taskId;
			this.tables = tables;
		}
	}
}
