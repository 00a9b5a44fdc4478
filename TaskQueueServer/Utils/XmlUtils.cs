using System;
using System.Xml;
using System.Globalization;

namespace TaskQueue.Utils
{
  /// <summary>
  /// XmlUtils: Give special type nodes and attribute values
  /// from a XmlDocument.
  /// Given a xml
  /// the node type key=attrib
  /// <Record name="UID" key="1" info='' />
  /// <param name="prefix">boolean Configured - to remark A Record is Confogired or details is missing</param>
  /// </summary>
  public abstract class XmlUtils<T>
  {
    protected string prefix = string.Empty;
    XmlDocument xml;
    public XmlUtils(string xml)
    {
      this.xml = new XmlDocument();
      // No resolver, so external entities and DTDs in the input are not fetched.
      this.xml.XmlResolver = null;
      this.xml.LoadXml(xml);
    }

    /// <summary>
    /// The root Element
    /// </summary>
    private XmlElement Root
    {
      get { return xml.DocumentElement; }
    }

    /// <summary>
    /// selec the current Xml element 
    /// </summary>
    /// <param name="xpath"></param>
    /// <returns></returns>
    private XmlNode SelectNode(string xpath)
    {
      return Root.SelectSingleNode(xpath);
    }
    /// <summary>
    /// Get attributes from Nodes with Keys
    /// call the GetText (protected)
    /// </summary>
    /// 
    protected string GetAttribute(string name, string key, string attribute)
    {
      // Values are inserted into the XPath unescaped, so a key containing a single quote breaks
      // the query. Example: prefix "cfg", name "Record", key "1", attribute "info" gives
      // "cfg/Record[@key='1']/@info".
      return GetText(string.Format("{0}/{1}[@key='{2}']/@{3}", prefix, name, key, attribute));
    }
    /// <summary>
    /// From an Xml string to a .net string
    /// needed: prefix
    /// </summary>
    /// <param name="xpath"></param>
    /// <returns></returns>
    protected string GetText(string xpath)
    {
      string text = null;
      // SelectSingleNode is relative to the root, and returns null when nothing matches.
      XmlNode node = SelectNode(xpath);
      if (node != null)
        text = node.Value;
      return text;
    }
    /// <summary>
    /// Get an Xml String and convirt it to a .net int 
    /// </summary>
    protected int ParseInt(string name, string key, string attribute, int defaultValue)
    {
      return ParseInt(string.Format("{0}/{1}[@key='{2}']/@{3}", prefix, name, key, attribute), defaultValue);
    }
    /// <summary>
    /// Get a string from Xml Request 
    /// and converts it to an Integer
    /// </summary>
    protected int ParseInt(string xpath, int defaultValue)
    {
      int value = defaultValue;
      string text = GetText(xpath);
      // TryParse sets value to 0 on failure, so the default is put back; a missing node keeps the
      // default.
      if (text != null && (int.TryParse(text, out value) == false))
        value = defaultValue;
      return value;
    }
    /// <summary>
    /// Get a string from Xml Request 
    /// and converts it to an double
    /// </summary>
    protected double ParseDouble(string xpath, double defaultValue)
    {
      double value = defaultValue;
      string text = GetText(xpath);
      // XML writes numbers with a dot, whatever the machine's culture.
      if (text != null && (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) == false))
        value = defaultValue;
      return value;
    }
    protected DateTime ParseDateTime(string name, string key, DateTime defaultValue)
    {
      return ParseDateTime(string.Format("{0}/{1}[@key='{2}']", prefix, name, key), defaultValue);
    }
    protected DateTime ParseDateTime(string prefix, DateTime defaultValue)
    {

      DateTime value = defaultValue;
      // Each missing part has its own default, so a node with only a year attribute gives 1
      // January of that year at 00:00:00.
      int year = ParseInt(string.Format("{0}/@year", prefix), 1900);
      int month = ParseInt(string.Format("{0}/@month", prefix), 1);
      int day = ParseInt(string.Format("{0}/@day", prefix), 1);
      int hour = ParseInt(string.Format("{0}/@hour", prefix), 0);
      int minute = ParseInt(string.Format("{0}/@minute", prefix), 0);
      // The attribute read is "seconde", not "second".
      int seconde = ParseInt(string.Format("{0}/@seconde", prefix), 0);
      string convDate = string.Format("{0:0000}-{1:00}-{2:00} {3:00}:{4:00}:{5:00}",
        year, month, day, hour, minute, seconde);
      // Invalid combinations such as month 13 or 30 February fail the exact parse and return
      // defaultValue.
      if (DateTime.TryParseExact(
          convDate,
          "yyyy-MM-dd HH:mm:ss",
          null,
          DateTimeStyles.None,
          out value) == false)
        value = defaultValue;
      return value;
    }
    /// <summary>
    /// Fill the object with the remote data
    /// the already created object t
    /// </summary>
    /// <param name="t"></param>
    public abstract void Fill(T t);
  }
}
