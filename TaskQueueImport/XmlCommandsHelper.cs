/*
 * Loads XML command templates from disk through a process-wide cache, substitutes text in them,
 * and extracts values that follow a tag. GetFileContent reads each file once under syncRoot and
 * keeps its content in mapFile, so later edits to the file are not seen. Any exception yields an
 * empty string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace TaskQueueImport
{
  public static class XmlCommandsHelper
  {
    public static string GetFileContent(string fileName) { return GetFileContent(fileName, Encoding.UTF8); }
    public static string GetFileContent(string fileName, Encoding encoding)
    {
      string xml = string.Empty;
      try
      {
        // Existence is checked before the cache, so a deleted file returns empty even when its
        // content is cached.
        if (!File.Exists(fileName))
        {
          return xml;
        }

        lock (syncRoot)
        {
          if (!mapFile.ContainsKey(fileName))
          {
            string content = File.ReadAllText(fileName, encoding);
            mapFile.Add(fileName, content);
          }
          xml = mapFile[fileName];
        }

      }
      catch { xml = string.Empty; }
      return xml;
    }

    public static string ReplaceAll(string str, string oldStr, string newStr)
    {
      return str.Replace(oldStr, newStr);
    }

    /// <summary>
    /// Collects the text between each occurrence of tag and the next stop after it. With tag a="
    /// and stop ", the string a="1" a="2" gives ["1", "2"].
    /// </summary>
    public static List<string> GetAllFirstAttribute(string xml, string tag, string stop)
    {
      List<string> ids = new List<string>();
      int index = 0;
      do
      {
        index = xml.IndexOf(tag, index);
        if (index != -1)
        {
          ids.Add(xml.Substring(index, xml.Length - index));
          // Stepping one past the match lets overlapping tags be found, so "aa" in "aaa" matches
          // at 0 and 1.
          index++;
        }
      }
      while (index != -1);
      for (int i = 0; i < ids.Count; i++)
      {
        string id = ids[i];
        id = id.Substring(tag.Length);
        // If stop does not follow a match, IndexOf returns -1 and Substring throws.
        id = id.Substring(0, id.IndexOf(stop));
        ids[i] = id;
      }
      return ids;
    }
    private static object syncRoot = new object();
    private static Dictionary<string, string> mapFile = new Dictionary<string, string>();
  }
}
