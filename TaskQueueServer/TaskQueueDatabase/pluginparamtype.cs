using System;

using System.CodeDom.Compiler;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;
using TaskQueue.Utils;

namespace TaskQueueDatabase
{
  [XmlType(TypeName = "plugin-param-type", Namespace = "trophy")]
  [GeneratedCode("TaskQueueSchema", "2.5.33.9999")]
  public class pluginparamtype : ITableEntry
  {
    [EditorBrowsable(EditorBrowsableState.Never)]
    private object itemField;

    [EditorBrowsable(EditorBrowsableState.Never)]
    private pluginoutputtype outputField;

    [EditorBrowsable(EditorBrowsableState.Never)]
    private string versionField;

    [EditorBrowsable(EditorBrowsableState.Never)]
    private string uidField;

    public pluginparamtype Clone()
    {
      return TaskQueue.Utils.DataSerializer<pluginparamtype>.ParseXml(
        TaskQueue.Utils.DataSerializer<pluginparamtype>.ToXml(this));
    }

    public bool IsReconstruction
    {
      get
      { return this.Item is pluginparamtypeReconstruction; }
    }

    [XmlIgnore]
    public pluginparamtypeReconstruction Reconstruction
    {
      get
      { return this.Item as pluginparamtypeReconstruction; }
      set
      { this.Item = value; }
    }

    public bool IsStitcher
    {
      get
      { return this.Item is pluginparamtypeStitch; }
    }

    public bool IsSegmentation
    {
      get
      { return this.Item is pluginparamtypeSegment; }
    }

    public bool IsRegistration
    {
      get
      { return this.Item is pluginparamtypeRegister; }
    }

    public bool IsPublication
    {
      get
      { return this.Item is pluginparamtypePublication; }
    }

    [XmlIgnore]
    public pluginparamtypeStitch Stitcher
    {
      get
      { return this.Item as pluginparamtypeStitch; }
      set { this.Item = value; }
    }

    [XmlIgnore]
    public pluginparamtypeSegment Segmentation
    {
      get
      { return this.Item as pluginparamtypeSegment; }
      set { this.Item = value; }
    }

    [XmlIgnore]
    public pluginparamtypeRegister Registration
    {
      get
      { return this.Item as pluginparamtypeRegister; }
      set { this.Item = value; }
    }

    [XmlIgnore]
    public pluginparamtypePublication Publication
    {
      get
      { return this.Item as pluginparamtypePublication; }
      set { this.Item = value; }
    }

    [Obsolete]
    public static pluginparamtype Create(tabletypeTaskTableTask task, pluginparamtypeReconstruction reconstruction)
    {
      pluginparamtype param = new pluginparamtype();
      param.Version = "1.0";
      param.Key = task.Key;
      reconstruction = reconstruction ?? new pluginparamtypeReconstruction();
      param.Reconstruction = reconstruction.Clone();
      return param;
    }

    public void DestroyOutputDirectory()
    {
      try
      {
        DirectoryInfo di = new DirectoryInfo(this.Output.FullName);
        if (di.Exists)
          di.Delete(true);
      }
      catch (Exception ex)
      { Console.WriteLine(ex.StackTrace);
      Console.WriteLine(ex.Message); 
      }
    }

    public void CreateOutputDirectory()
    {
      try
      {
        DirectoryInfo di = new DirectoryInfo(this.Output.FullName);
        if (!di.Exists)
          di.Create();
      }
      catch (Exception ex)
      { 
        Console.WriteLine(ex.StackTrace);
        Console.WriteLine(ex.Message); 
        // A task without its output folder can not run: the caller learns it now.
        throw;
      }
    }

    public static pluginparamtype Create(tabletypeTaskTableTask task, pluginparamtype param)
    {
      param = param ?? new pluginparamtype();
      pluginparamtype paramClone = param.Clone();
      paramClone.Version = "1.0";
      paramClone.Key = task.Key;
      return paramClone;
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

    public pluginparamtype()
    {
      if (this.outputField == null)
        this.outputField = new pluginoutputtype();
    }

    [XmlElement("Stitch", typeof(pluginparamtypeStitch))]
    [XmlElement("Reconstruction", typeof(pluginparamtypeReconstruction))]
    [XmlElement("Segment", typeof(pluginparamtypeSegment))]
    [XmlElement("Publication", typeof(pluginparamtypePublication))]
    [XmlElement("Register", typeof(pluginparamtypeRegister))]
    public object Item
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

    public pluginoutputtype Output
    {
      get
      {
        return this.outputField;
      }
      set
      {
        this.outputField = value;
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
}
