using System;

using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace TaskQueueDatabase
{
  [XmlType(AnonymousType = true, Namespace = "trophy")]
  [GeneratedCode("TaskQueueSchema", "2.5.33.9999")]
  public class tabletypeInfoTableInfo : ITableEntry
  {
    [EditorBrowsable(EditorBrowsableState.Never)]
    private tabletypeInfoTableInfoDicomInformation itemField;

    [EditorBrowsable(EditorBrowsableState.Never)]
    private string versionField;

    [EditorBrowsable(EditorBrowsableState.Never)]
    private string uidField;

    public tabletypeInfoTableInfoDicomInformation Information
    {
      get
      { return this.Item; }
      set
      { this.Item = value; }
    }

    public static tabletypeInfoTableInfo Create(tabletypeTaskTableTask task, tabletypeInfoTableInfoDicomInformation dicomInfo)
    {
      tabletypeInfoTableInfo info = new tabletypeInfoTableInfo();
      info.Key = task.Key;
      tabletypeInfoTableInfoDicomInformation infos = dicomInfo ?? info.Information;
      info.Information = infos.Clone();
      return info;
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

    public tabletypeInfoTableInfo()
    {
      if (this.itemField == null)
        this.itemField = new tabletypeInfoTableInfoDicomInformation();
    }

    [XmlElement("DicomInformation")]
    public tabletypeInfoTableInfoDicomInformation Item
    {
      get
      {
        return this.itemField;
      }
      set
      {
        this.itemField = value;
      }
    }

    [XmlAttribute]
    public string Version
    {
      get
      {
        return this.versionField;
      }
      set
      {
        this.versionField = value;
      }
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
  }

  [GeneratedCode("TaskQueueSchema", "2.5.33.9999")]
  [XmlType(AnonymousType = true, Namespace = "trophy")]
  public class tabletypeInfoTable : TableManager<tabletypeInfoTable, tabletypeInfoTableInfo>, ITable
  {
    [EditorBrowsable(EditorBrowsableState.Never)]
    private List<tabletypeInfoTableInfo> infoField;

    public tabletypeInfoTable(MissingEntryDelegate missingEntry)
      : this()
    {
      this.Table = this;
      this.Register(missingEntry);
    }

    public tabletypeInfoTableInfo FindByTask(tabletypeTaskTableTask task)
    {
      return this.FindById(task.Key);
    }

    public void Add(List<tabletypeInfoTableInfo> taskInfos)
    {
      this.Insert(taskInfos.ToArray());
    }

    public void Add(tabletypeInfoTableInfo taskInfo)
    {
      this.Insert(taskInfo);
    }

    #region ITable Membres

    [XmlIgnore]
    public TableEntryCollection Entries
    {
      get
      {
        return new TableEntryCollection(this.Info.ToArray());
      }
    }

    public void InsertEntry(ITableEntry entry)
    {
      if (entry is tabletypeInfoTableInfo)
      {
        tabletypeInfoTableInfo info =
          ((object)entry as tabletypeInfoTableInfo);
        this.Info.Add(info);
      }
    }

    public void Clear()
    {
      lock (this.syncRoot)
      {
        this.Info.Clear();
      }
      this.ResetFinder();
    }

    #endregion

    public tabletypeInfoTable()
    {
      if (this.infoField == null)
        this.infoField = new List<tabletypeInfoTableInfo>();
    }

    [XmlElement("Info")]
    public List<tabletypeInfoTableInfo> Info
    {
      get
      {
        return this.infoField;
      }
      set
      {
        this.infoField = value;
      }
    }
  }
}
