/*
 * Three serializable records each pair a task's Uid, copied by a static Create, with one XML
 * attribute: a progress number, a subtype name, or a semicolon-joined list of output paths.
 */
using System;

using System.Collections.Generic;
using System.Xml.Serialization;

namespace TaskQueueDatabase
{
  #region TaskID

  [Serializable]
  public class TaskProgress
  {
    public static TaskProgress Create(tabletypeTaskTableTask task, double progress)
    {
      return new TaskProgress()
      {
        Uid = task.Uid,
        Progress = progress
      };
    }

    private string uId = string.Empty;

    public TaskProgress()
    {
    }

    [XmlAttribute]
    public string Uid
    {
      get { return this.uId; }
      set { this.uId = value; }
    }

    private double progress;

    [XmlAttribute]
    public double Progress
    {
      get { return this.progress; }
      set { this.progress = value; }
    }
  }

  #endregion

  #region SubTASK TYPE

  [Serializable]
  public class TaskSubType
  {
    private SubTypeEnum subType;

    public static TaskSubType Create(tabletypeTaskTableTask task, SubTypeEnum subType)
    {
      // Sets the private enum field directly, so no name parsing happens here.
      return new TaskSubType()
      {
        Uid = task.Uid,
        subType = subType
      };
    }
    private string uId = string.Empty;

    public TaskSubType()
    {
    }

    [XmlAttribute]
    public string Uid
    {
      get { return this.uId; }
      set { this.uId = value; }
    }

    [XmlAttribute]
    public string SubType
    {
      get { return this.subType.ToString(); }
      // Matching ignores case; an unknown name throws ArgumentException and a null string throws
      // ArgumentNullException.
      set { this.subType = (SubTypeEnum)Enum.Parse(typeof(SubTypeEnum), value, true); }
    }
  }

  #endregion

  #region OUTPUT PATH

  [Serializable]
  public class TaskOuptutPath
  {

    public static TaskOuptutPath Create(tabletypeTaskTableTask task, List<string> outputPath)
    {
      TaskOuptutPath p = new TaskOuptutPath();
      p.Uid = task.Uid;
      // Every path gets a trailing ';', and the last one is then cut. For example, a and b give
      // "a;b;", then "a;b". An empty list leaves the empty string.
      foreach (string s in outputPath)
        p.OutputPath += s + ';';
      // on remove the last ';'
      if (p.OutputPath.Length > 0)
        p.OutputPath = p.OutputPath.Remove(p.OutputPath.Length - 1);
      return p;
    }
    private string uId = string.Empty;
    private string outputPath = string.Empty;

    public TaskOuptutPath()
    {
    }

    [XmlAttribute]
    public string Uid
    {
      get { return this.uId; }
      set { this.uId = value; }
    }

    [XmlAttribute]
    public string OutputPath
    {
      get { return this.outputPath; }
      set { this.outputPath = value; }
    }
  }

  #endregion
}
