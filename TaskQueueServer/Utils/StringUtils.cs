using System;
using System.Collections.Generic;

using System.IO;
using System.Xml;
using System.Text;

namespace TaskQueue.Utils
{
  /// <summary>
  /// Name Value aka Dictionary<string, string>
  /// </summary>
  public class StringArgs : Dictionary<string, string>
  {
    public string KeyAt(int id)
    {
      // Negative ids are not rejected here and end up returning the first key.
      if (id >= this.Count)
        throw new ArgumentOutOfRangeException();
      Dictionary<string, string>.KeyCollection.Enumerator en = this.Keys.GetEnumerator();
      // Dictionary key order is not guaranteed, so a given index is stable only while the
      // dictionary is not changed; the walk is O(id).
      for (int i = 0; i <= id; i++)
        en.MoveNext();

      return en.Current;
    }

    public void Merge(StringArgs args)
    {
      foreach (string k in args.Keys)
      {
        // Existing keys win, so only keys missing here are copied from args.
        if (ContainsKey(k) == false)
          base[k] = args[k];
      }
    }
  }

  /// <summary>
  /// utility to handle string operation like converting
  /// from one string formart to another
  /// </summary>
  public class StringUtils
  {
    /// <summary>
    /// Converting a simple xml to a name value collection
    /// may not contain tag overlapping
    /// <xml>
    ///  <name>sample</name>
    ///  <age>38</age>
    ///  <address>
    ///    <country>somewhere</country>
    ///    <state>south</state>
    ///  </address>
    /// </xml>
    /// </summary>
    /// <param name="xml"></param>
    /// <returns></returns>
    public static StringArgs XmlToNameValue(string xml)
    {
      // nv is a dictionary<string,string>
      StringArgs nv = new StringArgs();
      try
      {
        XmlDocument doc = new XmlDocument();
        // No XmlResolver, so external entities and DTDs are not fetched.
        doc.XmlResolver = null;
        doc.LoadXml(xml);
        // Any parse error leaves an empty result instead of a partial one.
        nv = Extract(doc.DocumentElement);
      }
      catch (Exception ex)
      {
        Console.WriteLine(ex.Message);
      }
      return nv; 
    }
    private static StringArgs Extract(XmlNode node)
    {
      StringArgs nv = new StringArgs();
      Extract(ref nv, node);
      return nv;
    }
    private static void Extract(ref StringArgs nv, XmlNode node)
    {
      if (node == null)
        return;

      foreach (XmlNode item in node.ChildNodes)
      {
        // we got within attribute support
        if (item.Attributes != null)
        {
          // Add the atributes as the name
          foreach (XmlAttribute attrib in item.Attributes)
          {
            string key = attrib.Name;
            if (nv.ContainsKey(key))
            {
              // A duplicate attribute name gets the element name as a prefix, for example a second
              // "id" on <user> becomes "user-id"; a third clash throws from Add.
              key = string.Format("{0}-{1}", item.Name, key);
            }
            nv.Add(key, attrib.Value);
          }
        }

        // is the node / value a implementation of XmlText
        // if it seconde case is true 
        // we have a good root node
        if (item.FirstChild is XmlText)
        {
          // we make a string interpartation in this case
          nv.Add(item.Name, item.FirstChild.Value);
        }
        else
        {
          Extract(ref nv, item);
        }
      }
    }
    /// <summary>
    /// convirt name/value pair to xml
    /// name should be first letter uppercase
    /// becouse xmlserializer will post a compile time warning
    /// if it's not. (in some cases, so do it anyway)
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public static string NameValueToXml(StringArgs args)
    {
      // declerations
      XmlDocument xml = new XmlDocument();
      xml.LoadXml("<XmlArgs />");

      foreach (string key in args.Keys)
      {
        // Keys become element names, so a key that is not a valid XML name makes CreateNode throw.
        XmlElement element = xml.CreateNode(XmlNodeType.Element, key, string.Empty) as XmlElement;
        element.InnerText = args[key];
        xml.DocumentElement.AppendChild(element);
      }

      StringBuilder stringBuilder = new StringBuilder();

      using (TextWriter stringWriter = new StringWriter(stringBuilder))
      {
        using (XmlWriter xmlTextWriter = new XmlTextWriter(stringWriter))
        {
          xml.Save(xmlTextWriter);
        }
      }
      return stringBuilder.ToString();
    }
  }
}
