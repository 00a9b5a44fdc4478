/*
 * Declares the native entry points for querying and controlling queued tasks. Each one takes the
 * handle of a native XML object, the kind that Api.TaskQueueXml creates and
 * TaskQueueImport.TaskQueueXml wraps, and returns a raw pointer whose contents are defined by the
 * native side.
 */
using System;
using System.Runtime.InteropServices;

namespace TaskQueueImport.Api
{
  public class TaskQueueMonitor
  {
    /// <summary>
    /// Every import in this class binds through this name. Api.TaskQueueXml keeps its own copy of
    /// the same name, so both must change together.
    /// </summary>
    private const string DllName = "reconstruction3D.dll";
    [DllImport(DllName, EntryPoint = "GetPendingTasks")]
    public static extern IntPtr GetPendingTasks(IntPtr hxml);

    [DllImport(DllName, EntryPoint = "GetTaskStatus")]
    public static extern IntPtr GetTaskStatus(IntPtr hxml);

    [DllImport(DllName, EntryPoint = "GetTaskInfo")]
    public static extern IntPtr GetTaskInfo(IntPtr hxml);

    [DllImport(DllName, EntryPoint = "GetTaskProgress")]
    public static extern IntPtr GetTaskProgress(IntPtr hxml);

    [DllImport(DllName, EntryPoint = "GetTaskOutputPath")]
    public static extern IntPtr GetTaskOutputPath(IntPtr hxml);

    [DllImport(DllName, EntryPoint = "TaskResume")]
    public static extern IntPtr TaskResume(IntPtr hxml);

    [DllImport(DllName, EntryPoint = "TaskRemove")]
    public static extern IntPtr TaskRemove(IntPtr hxml);

    [DllImport(DllName, EntryPoint = "GetTaskDependentTaskList")]
    public static extern IntPtr GetTaskDependentTaskList(IntPtr hxml);

  }
}
