using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace TaskQueueDatabase
{
  [XmlType(AnonymousType = true, Namespace = "trophy")]
  [GeneratedCode("TaskQueueSchema", "2.5.33.9999")]
  public class tabletypeParamTable : TableManager<tabletypeParamTable, pluginparamtype>, ITable
  {
    [EditorBrowsable(EditorBrowsableState.Never)]
    private List<pluginparamtype> paramField;

    public tabletypeParamTable(MissingEntryDelegate missingEntry)
      : this()
    {
      this.Table = this;
      this.Register(missingEntry);
    }

    public pluginparamtype FindByTask(tabletypeTaskTableTask task)
    {
      if (task == null)
        return null;
      return this.FindById(task.Key);
    }

    public void Add(pluginparamtype taskParam)
    {
      this.Insert(taskParam);
    }

    public void Add(List<pluginparamtype> taskParams)
    {
      this.Insert(taskParams.ToArray());
    }

    #region ITable Membres

    [XmlIgnore]
    public TableEntryCollection Entries
    {
      get
      {
        return new TableEntryCollection(this.Param.ToArray());
      }
    }

    public void InsertEntry(ITableEntry entry)
    {
      if (entry is pluginparamtype)
      {
        pluginparamtype param = ((object)entry as pluginparamtype);
        this.Param.Add(param);
      }
    }

    public void Clear()
    {
      lock (this.syncRoot)
      {
        this.Param.Clear();
      }
      this.ResetFinder();
    }

    #endregion

    public tabletypeParamTable()
    {
      if (this.paramField == null)
        this.paramField = new List<pluginparamtype>();
    }

    [XmlElement("Param")]
    public List<pluginparamtype> Param
    {
      get
      {
        return this.paramField;
      }
      set
      {
        this.paramField = value;
      }
    }
  }
}
