using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace TaskQueueDatabase
{
  [GeneratedCode("TaskQueueSchema", "2.5.33.9999")]
  [XmlType(AnonymousType = true, Namespace = "trophy")]
  public class tabletypeDependencyTable : TableManager<tabletypeDependencyTable, tabletypeDependencyTableDependency>, ITable
  {
    [EditorBrowsable(EditorBrowsableState.Never)]
    private List<tabletypeDependencyTableDependency> dependencyField;

    public tabletypeDependencyTable(MissingEntryDelegate missingEntry)
      : this()
    {
      this.Table = this;
      this.Register(missingEntry);
    }

    public tabletypeDependencyTableDependency FindByTask(tabletypeTaskTableTask task)
    {
      if (task == null)
        return null;
      return this.FindById(task.Key);
    }

    public void Add(List<tabletypeDependencyTableDependency> taskDependencies)
    {
      if (taskDependencies == null)
        return;
      this.Insert(taskDependencies.ToArray());
    }

    public void Add(tabletypeDependencyTableDependency taskDependency)
    {
      if (taskDependency == null)
        return;
      this.Insert(taskDependency);
    }


    #region ITable Membres

    [XmlIgnore]
    public TableEntryCollection Entries
    {
      get
      {
        return new TableEntryCollection(this.Dependency.ToArray());
      }
    }

    public void InsertEntry(ITableEntry entry)
    {
      if (entry is tabletypeDependencyTableDependency)
      {
        tabletypeDependencyTableDependency dependency =
          ((object)entry as tabletypeDependencyTableDependency);
        this.Dependency.Add(dependency);
      }
    }

    public void Clear()
    {
      lock (this.syncRoot)
      {
        this.Dependency.Clear();
      }
      this.ResetFinder();
    }

    #endregion

    public tabletypeDependencyTable()
    {
      if (this.dependencyField == null)
        this.dependencyField = new List<tabletypeDependencyTableDependency>();
    }

    [XmlElement("Dependency")]
    public List<tabletypeDependencyTableDependency> Dependency
    {
      get
      {
        return this.dependencyField;
      }
      set
      {
        this.dependencyField = value;
      }
    }
  }
}
