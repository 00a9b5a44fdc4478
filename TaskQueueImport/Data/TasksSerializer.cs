/*
 * Specializes DataSerializer for TasksList, the wrapper around the task collection.
 */
using TaskQueue.Utils;

namespace TaskQueueImport.Data
{
  public class TasksSerializer : DataSerializer<TasksList>
  {
    public TasksSerializer()
    { }
  }
}
