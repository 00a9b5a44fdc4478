/*
 * Base class for types that load an XML string and fill a T from XPath queries run against the
 * root element. A subclass sets prefix and then calls GetAttribute, ParseInt or ParseDateTime.
 * These build paths of the form prefix/name[@key='key']/@attribute and take the first matching
 * node. A missing node yields null for text, or the caller's default for numbers.
 */
using System;
using System.Xml;
using System.Globalization;

namespace TaskQueue.Utils
{
  public abstract class XmlUtils<T>
  {

    private XmlDocument xml;

    public XmlUtils(string xml)
    {
      this.xml = new XmlDocument();
      // LoadXml throws an XmlException on malformed input, so a bad dump fails here before Fill
      // runs.
      this.xml.LoadXml(xml);
    }

    public abstract void Fill(T t);
    protected string prefix = string.Empty;

    private XmlElement Root
    {
      get{ return xml.DocumentElement; }
    }

    private XmlNode SelectNode(string xpath)
    {
      return Root.SelectSingleNode(xpath);  
    }

    protected string GetAttribute(string name, string key, string attribute)
    {
      // The key goes into the XPath unescaped, so a key containing an apostrophe breaks the
      // expression.
      return GetText(string.Format("{0}/{1}[@key='{2}']/@{3}", prefix, name, key, attribute));
    }

    protected string GetText(string xpath)
    {
      string s = null;
      XmlNode n = SelectNode(xpath);
      if (null != n)
      {
        s = n.Value;
      }
      return s;
    }
    protected int ParseInt(string name, string key, string attribute, int defaultValue)
    {
      return ParseInt(string.Format("{0}/{1}[@key='{2}']/@{3}", prefix, name, key, attribute), defaultValue);
    }

    protected int ParseInt(string xpath, int defaultValue)
    {
      int i = defaultValue;
      string s = GetText(xpath);
      // A null string keeps the default. Text such as "12a" makes TryParse set i to 0, so the
      // default has to be restored.
      if (null != s && !int.TryParse(s, out i))
      {
        i = defaultValue;
      }
      return i;
    }
    protected double ParseDouble(string xpath, double defaultValue)
    {
      double d = defaultValue;
      string s = GetText(xpath);
      // XML writes numbers with a dot, whatever the machine's culture.
      if (null != s && !double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
      {
        d = defaultValue;
      }
      return d;
    }

    protected DateTime ParseDateTime(string name, string key, DateTime defaultValue)
    {
      // This path ends at the element, and the overload below appends "/@year" and the other
      // attribute names to it.
      return ParseDateTime(string.Format("{0}/{1}[@key='{2}']", prefix, name, key),defaultValue);      
    }
    protected DateTime ParseDateTime(string prefix, DateTime defaultValue)
    {
      DateTime d = defaultValue;

      // Each missing part falls back to its default. An entirely absent element therefore yields
      // 1900-01-01 00:00:00, not defaultValue.
      int year = ParseInt(string.Format("{0}/@year", prefix), 1900);
      int month = ParseInt(string.Format("{0}/@month", prefix), 1);
      int day = ParseInt(string.Format("{0}/@day", prefix), 1);

      int hour = ParseInt(string.Format("{0}/@hour", prefix), 0);
      int minute = ParseInt(string.Format("{0}/@minute", prefix), 0);
      int seconde = ParseInt(string.Format("{0}/@seconde", prefix), 0);

      // An out-of-range part, such as month 13, produces a string that TryParseExact rejects, so
      // defaultValue is returned.
      string str = string.Format("{0:0000}-{1:00}-{2:00} {3:00}:{4:00}:{5:00}", year, month, day, hour, minute, seconde);
      if (!DateTime.TryParseExact(str,"yyyy-MM-dd HH:mm:ss", null, DateTimeStyles.None, out d))
      {
        d = defaultValue;
      }
      return d;

    }

  }
}
