using System;

using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace TaskQueueDatabase
{
  [GeneratedCode("TaskQueueSchema", "2.5.33.9999")]
  [XmlType(AnonymousType = true, Namespace = "trophy")]
  public class tabletypeDependencyTableDependency : ITableEntry
  {
    [EditorBrowsable(EditorBrowsableState.Never)]
    private taskcollection parentsField;

    [EditorBrowsable(EditorBrowsableState.Never)]
    private string uidField;

    public static tabletypeDependencyTableDependency Create(tabletypeTaskTableTask task)
    {
      List<Guid> parents = new List<Guid>();
      return tabletypeDependencyTableDependency.Create(task, parents);
    }

    public static tabletypeDependencyTableDependency Create(tabletypeTaskTableTask task, List<Guid> parents)
    {
      if (task == null)
        return null;

      tabletypeDependencyTableDependency taskDependency = new tabletypeDependencyTableDependency();
      taskDependency.Key = task.Key;

      taskcollectionParent parent;
      foreach (Guid parentUid in parents)
      {
        parent = new taskcollectionParent();
        parent.Key = parentUid;
        taskDependency.Parents.Parent.Add(parent);
      }
      return taskDependency;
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

    public tabletypeDependencyTableDependency()
    {
      if (this.parentsField == null)
        this.parentsField = new taskcollection();
    }

    public taskcollection Parents
    {
      get
      {
        return this.parentsField;
      }
      set
      {
        this.parentsField = value;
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

  public class TableManager<T, E> 
    where T : ITable
    where E : ITableEntry
  {
    private T table = default(T);
    protected object syncRoot = new object();

    public TableManager()
    {
    }

    public void Register(MissingEntryDelegate missingEntry)
    {
      if (this.missingEntry == null)
        this.missingEntry = missingEntry;
    }

    [XmlIgnore]
    public T Table
    {
      get
      {
        return this.table;
      }
      set
      {
        this.table = value;
      }
    }

    private MissingEntryDelegate missingEntry;

    public event MissingEntryDelegate MissingEntry
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        this.missingEntry += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        this.missingEntry -= value;
      }
    }

    public void FireMissingEntry(Guid key)
    {
      if (this.missingEntry == null)
        return;
      try
      { this.missingEntry(this.Table, key); }
      catch (Exception ex)
      { 
        Console.WriteLine(ex.StackTrace); 
        Console.WriteLine("FireMissingEntry");
        Console.WriteLine(ex.Message); 
      }
    }

    public void ClearEntries()
    {
      lock (this.syncRoot)
      {
        this.Table.ClearEntries();
      }
      ResetFinder();
    }

    public bool Exists(E entry)
    {
      return this.Exists(entry.Key);
    }

    public bool Exists(Guid key)
    {
      bool ret = false;

      lock (this.syncRoot)
      {
        ret = this.Finder.Exists(key);
      }
      return ret;
    }

    public void Insert(E[] entries)
    {
    	if (entries == null)
    		return;

	  	lock (this.syncRoot)
	  	{
				foreach (E entry in entries)
				{
  				this.Table.InsertEntry(entry);
				}
      }
      ResetFinder();
    }

		public void Insert(E entry)
		{
			if (entry == null)
				return;

    	lock (this.syncRoot)
    	{
  			this.Table.InsertEntry(entry);
      }
      ResetFinder();
		}
		
    private Guid LastId
    {
      get
      {
        Guid id = Guid.Empty;
        lock (this.syncRoot)
        {
          T table = this.Table;
          if (table.Entries.Count > 0)
          {
            id = table.Entries[table.Entries.Count - 1].Key;
          }
        }
        return id;
      }
    }

    protected void ResetFinder()
    {
      lock (this.syncRoot)
      {
        this.finder = null;
      }
    }

    private EntryFinder<T, E> finder;
    public EntryFinder<T, E> Finder
    {
      get
      {
        lock (this.syncRoot)
        {
          if (this.finder == null)
          {
            this.finder = new EntryFinder<T, E>(this.Table);
          }
        }
        return this.finder;
      }
    }

    public E FindById(Guid key)
    {
      E task = default(E);

      lock (this.syncRoot)
      {
        task = this.Finder.Find(key);
      }
      if (task == null)
      {
        this.FireMissingEntry(key);
        this.ResetFinder();
        lock (this.syncRoot)
        {
          task = this.Finder.Find(key);
        }
      }
      return task;
    }
  }
}
