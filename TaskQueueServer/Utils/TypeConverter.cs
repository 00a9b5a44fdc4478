using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace TaskQueue.Utils
{
  /// <summary>
  /// Sometime types are incompatible but based on compatible 
  /// infomation. 
  /// If the classes be maped with the xmlserilizer attributes 
  /// proper and this can be  serialized in different way
  /// based on this TypeConverter<T1, T2> can convert 
  /// the two incompatible types
  /// <remarks>
  /// trying to use XmlIgnore to unwanted values
  /// or make specific names with some xmlSerializater attribute
  /// can take a long time
  /// T1: Source Class<param name="TypeConverter"></param>
  /// T2: Destination Class<param name="TypeConverter"></param>
  /// (we assume that the destination xml is **valid**!)
  /// </remarks>
  /// </summary>
  /// <typeparam name="T"><param name="TypeConverter"></param></typeparam>
  /// <typeparam name="T2"></typeparam>
  public class TypeConverter<T1, T2>
  {
    private static XmlSerializer serializer;


    public static T2 Convert(T1 src)
    {
      string xml = DataSerializer<T1>.ToXml(src);
      T2 dst = default(T2);
      // support change of root node
      bool renameRoot = (typeof(T1).Name != typeof(T2).Name);
      XmlRootAttribute xmlRoot = null;
      if (renameRoot == true)
      {
        string rootName = typeof(T1).Name;

        XmlTypeAttribute xmlTypeAttrib = (XmlTypeAttribute)Attribute.GetCustomAttribute(typeof(T1), typeof(XmlTypeAttribute));
        if (xmlTypeAttrib != null)
        {
          rootName = xmlTypeAttrib.TypeName;
        }
        xmlRoot = new System.Xml.Serialization.XmlRootAttribute(rootName);
      }
      // Building an XmlSerializer with a root override creates a new generated assembly each time,
      // so the one built for this pair of types is kept.
      XmlSerializer xmlSerializer = serializer = serializer ?? new XmlSerializer(typeof(T2), xmlRoot);
      try
      {
        using (TextReader textreader = new StringReader(xml))
        {
          dst = (T2)xmlSerializer.Deserialize(textreader);
        }
      }
      catch (Exception ex)
      {
        Console.WriteLine(ex.Message);
        // InnerException may be null.
        Console.WriteLine(ex.InnerException?.Message);
      }
      // default(T2) is returned when deserialization failed.
      return dst;
    }
  }
}
