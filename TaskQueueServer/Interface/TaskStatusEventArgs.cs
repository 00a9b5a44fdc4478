/*
 * Event arguments carrying a task status, which handlers may read or replace through the setter.
 */
namespace TaskQueue.Interface
{
    public class TaskStatusEventArgs : System.EventArgs
    {
        private TaskStatusInternal taskStatus;

        public TaskStatusEventArgs(TaskStatusInternal taskStatus)
        {
            this.taskStatus = taskStatus;
        }

        public TaskStatusInternal TaskStatus
        {
            get { return taskStatus; } set { taskStatus = value; }
        }
    }
}
