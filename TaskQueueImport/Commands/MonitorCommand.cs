/*
 * Builds XML command strings for task monitoring. Each method loads a template file through
 * XmlCommandsHelper.GetFileContent, which caches the file and gives an empty string when it is
 * missing. It then replaces every occurrence of Guid.Empty's text with the task's Uid. A template
 * therefore marks each spot for the id with that exact text.
 */
using System;
using System.Xml.Serialization;

namespace TaskQueueImport.Commands
{
  public static class MonitorCommand
  {
    /// <summary>
    /// The template is returned as read, with no substitution.
    /// </summary>
    public static string PendingTasks { get { return XmlCommandsHelper.GetFileContent("GetPendingTasks.xml"); } }

    /// <summary>
    /// A null task throws a NullReferenceException when Uid is read.
    /// </summary>
    public static string GetTaskInfo(Data.Task task){ return GetTaskInfo(task.Uid); }
    public static string GetTaskInfo(Guid taskId)
    {
      string cmd = XmlCommandsHelper.GetFileContent("GetTaskInfo.xml");
      // Both sides use Guid.ToString()'s default hyphenated lowercase form, so the placeholder in
      // the template must be written in that form. A missing template yields an empty string,
      // because Replace on an empty string returns it unchanged.
      return XmlCommandsHelper.ReplaceAll(cmd, Guid.Empty.ToString(), taskId.ToString());
    }

    public static string GetTaskStatus(Data.Task task)
    {
      string cmd = XmlCommandsHelper.GetFileContent("GetTaskStatus.xml");
      return XmlCommandsHelper.ReplaceAll(cmd, Guid.Empty.ToString(), task.Uid.ToString());
    }

    public static string GetTaskProgress(Data.Task task)
    {
      string cmd = XmlCommandsHelper.GetFileContent("GetTaskProgress.xml");
      return XmlCommandsHelper.ReplaceAll(cmd, Guid.Empty.ToString(), task.Uid.ToString());
    }

    public static string GetTaskOutputPath(Data.Task task)
    {
      string cmd = XmlCommandsHelper.GetFileContent("GetTaskOutputPath.xml");
      return XmlCommandsHelper.ReplaceAll(cmd, Guid.Empty.ToString(), task.Uid.ToString());
    }

    public static string TaskResume(Data.Task task)
    {
      string cmd = XmlCommandsHelper.GetFileContent("TaskResume.xml");
      return XmlCommandsHelper.ReplaceAll(cmd, Guid.Empty.ToString(), task.Uid.ToString());
    }

    public static string TaskRemove(Data.Task task)
    {
      string cmd = XmlCommandsHelper.GetFileContent("TaskRemove.xml");
      return XmlCommandsHelper.ReplaceAll(cmd, Guid.Empty.ToString(), task.Uid.ToString());
    }

    public static string GetTaskDependencies(Data.Task task)
    {
      string cmd = XmlCommandsHelper.GetFileContent("GetTaskDependencies.xml");
      return XmlCommandsHelper.ReplaceAll(cmd, Guid.Empty.ToString(), task.Uid.ToString());
    }
  }
}
