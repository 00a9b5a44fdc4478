/*
 * Each public member makes the same native round trip: it builds a request handle from
 * MonitorCommand text and passes it to the matching Api.TaskQueueMonitor entry point. It then
 * wraps the returned handle with FromHandle, copies its Xml, and disposes both handles before
 * releasing the lock. The private builders turn a task or id into a fresh request handle, and the
 * public member that calls a builder owns that handle. The lock is the same object used by the
 * queue-wide Resume, Suspend and Status commands, so monitor queries and queue commands are
 * serialized together.
 */
using System;
using System.Runtime.InteropServices;

namespace TaskQueueImport.Commands
{
  using Task = Data.Task;

  /// <summary>
  /// Sends commands to the native queue and returns the reply XML as text. Every call holds
  /// TaskQueueManagement.SyncRoot so that only one native call runs at a time from this process.
  /// </summary>
  public class TaskQueueMonitor
  {
    #region Api

    /// <summary>
    /// Every access creates a new native handle, which the caller must dispose.
    /// </summary>
    static TaskQueueXml PendingTasksXml
    {
      get 
      {
        // The command text takes no task, so each access yields the same request in a new handle.
        return TaskQueueXml.FromString(MonitorCommand.PendingTasks);
      }
    }

    static TaskQueueXml GetTaskInfoXml(Task task)
    {
      return TaskQueueXml.FromString(MonitorCommand.GetTaskInfo(task));
    }

    /// <summary>
    /// Used by both GetTaskInfo overloads, because the Task overload forwards only the task's Uid.
    /// </summary>
    static TaskQueueXml GetTaskInfoXml(Guid taskId)
    {
      return TaskQueueXml.FromString(MonitorCommand.GetTaskInfo(taskId));
    }

    static TaskQueueXml GetTaskStatusXml(Task task)
    {
      return TaskQueueXml.FromString(MonitorCommand.GetTaskStatus(task));
    }

    static TaskQueueXml GetTaskProgressXml(Task task)
    {
      return TaskQueueXml.FromString(MonitorCommand.GetTaskProgress(task));
    }

    static TaskQueueXml GetTaskOutputPathXml(Task task)
    {
      return TaskQueueXml.FromString(MonitorCommand.GetTaskOutputPath(task));
    }

    static TaskQueueXml TaskResumeXml(Task task)
    {
      return TaskQueueXml.FromString(MonitorCommand.TaskResume(task));
    }

    static TaskQueueXml TaskRemoveXml(Task task)
    {
      return TaskQueueXml.FromString(MonitorCommand.TaskRemove(task));
    }

    static TaskQueueXml GetTaskDependenciesXml(Task task)
    {
      return TaskQueueXml.FromString(MonitorCommand.GetTaskDependencies(task));
    }
    #endregion

    /// <summary>
    /// Returns an empty string if anything in the native round trip throws. Callers cannot tell a
    /// failure apart from an empty reply.
    /// </summary>
    public static string PendingTasks
    {
      get
      {
        string xml = string.Empty;
        try
        {
          // Taking the lock inside the try means a failure in building or sending the request
          // still returns the empty string rather than throwing.
          lock (TaskQueueManagement.SyncRoot)
          {
            using (TaskQueueXml pipe = PendingTasksXml)
            {
              // The command handle converts implicitly to IntPtr. The reply handle is wrapped so
              // that it is destroyed after it is read.
              using (TaskQueueXml res = TaskQueueXml.FromHandle(Api.TaskQueueMonitor.GetPendingTasks(pipe)))
              {
                // The text is copied out before the using block ends, because the reply handle is
                // destroyed on disposal.
                xml = res.Xml;
              }
            }
          }
        }
        catch { xml = string.Empty; }
        return xml;
      }
    }

    /// <summary>
    /// A null task throws here, outside the try of the Guid overload, so this overload does not
    /// turn that case into an empty string.
    /// </summary>
    public static string GetTaskInfo(Task task) { return GetTaskInfo(task.Uid); }
    public static string GetTaskInfo(Guid taskId)
    {
      string xml = string.Empty;
      try
      {
        lock (TaskQueueManagement.SyncRoot)
        {
          using (TaskQueueXml pipe = GetTaskInfoXml(taskId))
          {
            using (TaskQueueXml res = TaskQueueXml.FromHandle(Api.TaskQueueMonitor.GetTaskInfo(pipe)))
            {
              xml = res.Xml;
            }
          }
        }
      }
      catch { xml = string.Empty; }
      return xml;
    }

    /// <summary>
    /// Unlike GetTaskInfo, the task itself goes to the command builder, and the builder runs inside
    /// the try.
    /// </summary>
    public static string GetTaskStatus(Task task)
    {
      string xml = string.Empty;
      try
      {
        lock (TaskQueueManagement.SyncRoot)
        {
          using (TaskQueueXml pipe = GetTaskStatusXml(task))
          {
            using (TaskQueueXml res = TaskQueueXml.FromHandle(Api.TaskQueueMonitor.GetTaskStatus(pipe)))
            {
              xml = res.Xml;
            }
          }
        }
      }
      catch { xml = string.Empty; }
      return xml;
    }

    public static string GetTaskProgress(Task task)
    {
      string xml = string.Empty;
      try
      {
        lock (TaskQueueManagement.SyncRoot)
        {
          using (TaskQueueXml pipe = GetTaskProgressXml(task))
          {
            using (TaskQueueXml res = TaskQueueXml.FromHandle(Api.TaskQueueMonitor.GetTaskProgress(pipe)))
            {
              xml = res.Xml;
            }
          }
        }
      }
      catch { xml = string.Empty; }
      return xml;
    }

    public static string GetTaskOutputPath(Task task)
    {
      string xml = string.Empty;
      try
      {
        lock (TaskQueueManagement.SyncRoot)
        {
          using (TaskQueueXml pipe = GetTaskOutputPathXml(task))
          {
            using (TaskQueueXml res = TaskQueueXml.FromHandle(Api.TaskQueueMonitor.GetTaskOutputPath(pipe)))
            {
              xml = res.Xml;
            }
          }
        }
      }
      catch { xml = string.Empty; }
      return xml;
    }

    /// <summary>
    /// Resumes a single task, unlike TaskQueueManagement.Resume, which acts on the whole queue.
    /// </summary>
    public static string TaskResume(Task task)
    {
      string xml = string.Empty;
      try
      {
        lock (TaskQueueManagement.SyncRoot)
        {
          using (TaskQueueXml pipe = TaskResumeXml(task))
          {
            using (TaskQueueXml res = TaskQueueXml.FromHandle(Api.TaskQueueMonitor.TaskResume(pipe)))
            {
              xml = res.Xml;
            }
          }
        }
      }
      catch { xml = string.Empty; }
      return xml;
    }

    /// <summary>
    /// The reply is returned as text only; this method does not check whether the removal
    /// succeeded.
    /// </summary>
    public static string TaskRemove(Task task)
    {
      string xml = string.Empty;
      try
      {
        lock (TaskQueueManagement.SyncRoot)
        {
          using (TaskQueueXml pipe = TaskRemoveXml(task))
          {
            using (TaskQueueXml res = TaskQueueXml.FromHandle(Api.TaskQueueMonitor.TaskRemove(pipe)))
            {
              xml = res.Xml;
            }
          }
        }
      }
      catch { xml = string.Empty; }
      return xml;
    }

    /// <summary>
    /// Calls the native dependent-task-list entry point.
    /// </summary>
    public static string GetTaskDependencies(Task task)
    {
      string xml = string.Empty;
      try
      {
        lock (TaskQueueManagement.SyncRoot)
        {
          using (TaskQueueXml pipe = GetTaskDependenciesXml(task))
          {
            using (TaskQueueXml res = TaskQueueXml.FromHandle(Api.TaskQueueMonitor.GetTaskDependentTaskList(pipe)))
            {
              xml = res.Xml;
            }
          }
        }
      }
      catch { xml = string.Empty; }
      return xml;
    }
  }
}
