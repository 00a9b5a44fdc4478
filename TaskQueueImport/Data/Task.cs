/*
 * Defines the task model that is read and written as XML. It holds status flags, priority and type
 * enums, the Task record whose properties serialize as XML attributes, and TasksList, which wraps
 * a list of tasks for TasksSerializer.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace TaskQueueImport.Data
{
  /// <summary>
  /// The status values are single bits, so filters can combine them: Waiting|Working is 3 and All
  /// is 1+2+4+8+128 = 143. Unknown is 0 and has no bit set.
  /// </summary>
  [Flags]
  public enum TaskStatus : ushort
  {
    Unknown  = 0,
    Waiting  = 1,
    Working  = 2,
    Canceled = 4,
    Done     = 8,
    Error    = 128,
    All      = Waiting|Working|Canceled|Done|Error,
  }

  public enum TaskPriority
  {
    Low,
    Medium,
    High
  }

  public enum TaskType
  {
    Unknown,
    Macro,
    Reconstruction,
    Stitch,
    Segmentation,
    Registration,
    Publication
  }

  [Serializable]
  public class Task
  {
    /// <summary>
    /// XmlSerializer needs this public parameterless constructor to create instances.
    /// </summary>
    public Task()
    { }

    private TaskType type = TaskType.Unknown;
    private Guid uid = Guid.Empty;
    /// <summary>
    /// Both dates start as the local time at construction. Deserialization replaces them only when
    /// the attribute is present.
    /// </summary>
    private DateTime date = DateTime.Now;
    private DateTime modifiedDate = DateTime.Now;
    /// <summary>
    /// A task built without input starts as Waiting with High priority.
    /// </summary>
    private TaskStatus status = TaskStatus.Waiting;
    private int errorCode;
    private TaskPriority priorityLevel = TaskPriority.High;

    [XmlAttribute]
    public Guid Uid { get { return uid; } set { uid = value; } }

    [XmlAttribute]
    public DateTime Date { get { return date; } set { date = value; } }

    [XmlAttribute]
    public DateTime ModifiedDate { get { return modifiedDate; } set { modifiedDate = value; } }

    [XmlAttribute]
    public TaskType Type { get { return type; } set { type = value; } }

    [XmlAttribute]
    public TaskStatus Status { get { return status; } set { status = value; } }

    [XmlAttribute]
    public int ErrorCode { get { return errorCode; } set { errorCode = value; } }

    [XmlAttribute]
    public TaskPriority PriorityLevel { get { return priorityLevel; } set { priorityLevel = value; } }
  }

  [Serializable]
  public class TaskCollection : List<Task> { }

  [Serializable]
  public class TasksList
  {
    public TasksList()
    { }
    /// <summary>
    /// The list starts non-null, so Tasks is null only if the setter assigns null.
    /// </summary>
    private TaskCollection tasks = new TaskCollection();
    public TaskCollection Tasks { get { return tasks; } set { tasks = value; } }
  }
}
