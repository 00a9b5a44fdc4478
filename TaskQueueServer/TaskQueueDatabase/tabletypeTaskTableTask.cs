using System;

using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Xml.Serialization;

namespace TaskQueueDatabase
{
  [XmlType(AnonymousType = true, Namespace = "trophy")]
  [GeneratedCode("TaskQueueSchema", "2.5.33.9999")]
  public class tabletypeTaskTableTask : ITableEntry
  {
    [EditorBrowsable(EditorBrowsableState.Never)]
    private string uidField;

    [EditorBrowsable(EditorBrowsableState.Never)]
    private DateTime dateField;

    [EditorBrowsable(EditorBrowsableState.Never)]
    private DateTime modifiedDateField;

    [EditorBrowsable(EditorBrowsableState.Never)]
    private tasktypeenum typeField;

    [EditorBrowsable(EditorBrowsableState.Never)]
    private taskstatusenum statusField;

    [EditorBrowsable(EditorBrowsableState.Never)]
    private int errorCodeField;

    [EditorBrowsable(EditorBrowsableState.Never)]
    private int nbAttemptsField;

    [EditorBrowsable(EditorBrowsableState.Never)]
    private taskpriorityenum priorityLevelField;

    public static tabletypeTaskTableTask Create(tasktypeenum type, taskpriorityenum priority)
    {
      tabletypeTaskTableTask task = new tabletypeTaskTableTask();
      task.Key = Guid.NewGuid();
      task.ModifiedDate = task.Date = DateTime.Now;
      task.Type = type;
      task.Status = taskstatusenum.Waiting;
      task.PriorityLevel = priority;
      task.NbAttempts = 0;
      return task;
    }

    #region ITableEntry Membres

    [XmlIgnore]
    public Guid Key
    {
      get
      {
        return new Guid(this.Uid);
      }
      set
      {
        this.Uid = value.ToString();
      }
    }

    #endregion

    public tabletypeTaskTableTask()
    {
      this.priorityLevelField = taskpriorityenum.High;
    }

    [XmlAttribute]
    public string Uid
    {
      get
      {
        return this.uidField;
      }
      set
      {
        this.uidField = value;
      }
    }

    [XmlAttribute]
    public DateTime Date
    {
      get
      {
        return this.dateField;
      }
      set
      {
        this.dateField = value;
      }
    }

    [XmlAttribute]
    public DateTime ModifiedDate
    {
      get
      {
        return this.modifiedDateField;
      }
      set
      {
        this.modifiedDateField = value;
      }
    }

    [XmlAttribute]
    public tasktypeenum Type
    {
      get
      {
        return this.typeField;
      }
      set
      {
        this.typeField = value;
      }
    }

    [XmlAttribute]
    public taskstatusenum Status
    {
      get
      {
        return this.statusField;
      }
      set
      {
        this.statusField = value;
      }
    }

    [XmlAttribute]
    public int ErrorCode
    {
      get
      {
        return this.errorCodeField;
      }
      set
      {
        this.errorCodeField = value;
      }
    }

    [XmlAttribute]
    public int NbAttempts
    {
      get
      {
        return this.nbAttemptsField;
      }
      set
      {
        this.nbAttemptsField = value;
      }
    }

    [DefaultValue(taskpriorityenum.High)]
    [XmlAttribute]
    public taskpriorityenum PriorityLevel
    {
      get
      {
        return this.priorityLevelField;
      }
      set
      {
        this.priorityLevelField = value;
      }
    }
  }
}
