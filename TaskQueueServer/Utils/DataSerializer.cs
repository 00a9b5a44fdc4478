using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace TaskQueue.Utils
{
  /// <summary>
  /// DataSerializer<T> took the pain out of Xml serialization
  /// </summary>
  public class DataSerializer<T>
  {
    /// <summary>
    /// Default the xmlns is empty
    /// </summary>
    private static string xmlns = string.Empty;


    /// <summary>
    /// set the xml namespace for the data to serialize
    /// Please prefix the namespace name e.g "sample" not a full namespace uri
    /// </summary>
    public static string Xmlns
    {
      get
      {
        return DataSerializer<T>.xmlns;
      }
      set
      {
        DataSerializer<T>.xmlns = value;
      }
    }

    protected static XmlSerializerNamespaces NS
    {
      get
      {
        // A new namespace set is built on every read, so changing Xmlns affects the next
        // serialization.
        XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
        // Add empty namespace
        ns.Add(string.Empty, string.Empty);
        // Namespace validation
        if (string.Empty != DataSerializer<T>.Xmlns)
        {
          // Xmlns is used as a namespace value under the empty prefix, so any non-empty value
          // becomes the default namespace of the output.
          ns.Add(string.Empty, DataSerializer<T>.Xmlns);
        }
        return ns;
      }
    }
    // return the XmlSerializer
    public static XmlSerializer XmlSerializer
    {
      get
      {
        // A new XmlSerializer is built per call, using the current static Xmlns as default
        // namespace; Xmlns is shared by every caller of the same T.
        return new XmlSerializer(typeof(T), DataSerializer<T>.Xmlns);
      }
    }
    /// <summary>
    /// Take the type T and serialize it to it's xml representation
    /// </summary>
    /// <param name="data">the data to be serialized</param>
    /// <returns>
    /// return the xml representation as a string.
    /// by default it will use UTF8Encoding encoding. 
    /// </returns>
    public static string ToXml(T data)
    {
      return ToXml(data, System.Text.Encoding.UTF8);
    }
    /// <summary>
    /// Take the type T and serialize it to it's xml representation
    /// </summary>
    /// <param name="data">the data to be serialized</param>
    /// <param name="encoding">the encoding of the xml</param>
    /// <returns>
    /// return the xml representation as a string.
    /// </returns>
    public static string ToXml(T data, System.Text.Encoding encoding)
    {
      string results = string.Empty;
      byte[] bytes = null;
      // first get the bytes ourself	
      // so we can use the encoding
      // as we want.
      using (MemoryStream stream = new MemoryStream())
      {
        // The StreamWriter must be disposed before ToArray so its buffered text is flushed into
        // the memory stream.
        using (TextWriter sw = new StreamWriter(stream, encoding))
        {
          // serialize
          DataSerializer<T>.ToXml(data, sw);
        }
        stream.Close();
        // ToArray still works after Close on a MemoryStream, so the bytes are taken after both are
        // closed.
        bytes = stream.ToArray();
      }
      using (MemoryStream stream = new MemoryStream(bytes, false))
      {
        // Decoding with the same encoding returns the text; a byte-order mark written by the
        // encoder is consumed by the reader.
        using (TextReader sr = new StreamReader(stream, encoding))
        {
          // read the xml
          results = sr.ReadToEnd();
        }
      }
      return results;
    }
    /// <summary>
    /// Take the type T and serialize it to it's xml representation
    /// and put the results in the TextWriter
    /// </summary>
    /// <param name="data">the data to be serialized</param>
    /// <param name="tw">the TextWriter where we want the results written to</param>
    public static void ToXml(T data, TextWriter tw)
    {
      // Under SyncRoot, so a namespace swapped for a moment by LoadXml is never read here.
      lock (SyncRoot)
        DataSerializer<T>.XmlSerializer.Serialize(tw, data, DataSerializer<T>.NS);
    }
    /// <summary>
    /// Take the type T and serialize it to it's xml representation
    /// and put the results in the TextWriter
    /// </summary>
    /// <param name="data">the data to be serialized</param>
    /// <param name="xw">the XmlTextWriter where we want the results written to</param>
    public static void ToXml(T data, XmlWriter xw)
    {
      lock (SyncRoot)
        DataSerializer<T>.XmlSerializer.Serialize(xw, data, DataSerializer<T>.NS);
    }
    /// <summary>
    /// parse a xml string to type T
    /// and return it as such.
    /// </summary>
    /// <param name="xml">the source xml representation</param>
    /// <returns>if success return a new instance of Type T</returns>
    public static T ParseXml(string xml)
    {
      T returnData = default(T);

      // Any parse failure is written to the console and default(T) is returned, so callers cannot
      // tell bad XML from a null result.
      try
      {
        using (StringReader sr = new StringReader(xml))
        {
          returnData = DataSerializer<T>.ParseXml(sr);
        }
      }
      catch (Exception ex)
      {
        Console.WriteLine(ex.StackTrace);
        Console.WriteLine("DataSerializer.ParseXml");
        Console.WriteLine(ex.Message);
        returnData = default(T);
      }
      return returnData;
    }
    /// <summary>
    /// parse a TextReader to type T
    /// and return it as such.
    /// </summary>
    /// <param name="sr">the source TextReader</param>
    /// <returns>a new instance of type T</returns>
    public static T ParseXml(TextReader sr)
    {
      lock (SyncRoot)
        return (T)DataSerializer<T>.XmlSerializer.Deserialize(sr);
    }
    /// <summary>
    /// parse a XmlReader to type T
    /// and return it as such.
    /// </summary>
    /// <param name="xr">the source XmlReader</param>
    /// <returns>a new instance of type T</returns>
    public static T ParseXml(XmlReader xr)
    {
      lock (SyncRoot)
        return (T)DataSerializer<T>.XmlSerializer.Deserialize(xr);
    }

    /// <summary>
    /// Save the data in fileName as an xml
    /// </summary>
    /// <param name="fileName">the filename to use</param>
    /// <param name="data">the data to save</param>
    public static void SaveXml(string fileName, T data)
    {
      try
      {
        // FileMode.Create truncates an existing file first, so a failure during serialization
        // leaves a partial or empty file.
        using (FileStream fs = System.IO.File.Open(fileName, FileMode.Create))
        {
          XmlWriterSettings settings = new XmlWriterSettings();
          settings.Encoding = System.Text.Encoding.UTF8;
          settings.Indent = true;
          using (XmlWriter xw = XmlWriter.Create(fs, settings))
          {
            DataSerializer<T>.ToXml(data, xw);
          }
        }
      }
      catch (Exception ex)
      {
        Console.WriteLine("{0}", ex.Message);
        // The caller must know the file was not written.
        throw;
      }
    }
    /// <summary>
    /// Load a xml file
    /// <remarks>Xmlns: the default namespace prefix</remarks>
    /// </summary>
    /// <param name="fileName">the name of the file</param>
    /// <returns>null on failure otherwise a type T object</returns>
    public static T LoadXml(string fileName)
    {
      // Loads with the current Xmlns, the namespace SaveXml writes with.
      return LoadXml(fileName, DataSerializer<T>.Xmlns);
    }

    /// <summary>
    /// Load a xml file with xmlns e.g "sample" not a full namespace uri
    /// </summary>
    /// <param name="fileName">the name of the file</param>
    /// <param name="xmlns">the xmlns</param>
    /// <returns>null on failure otherwise a type T object</returns>
    public static T LoadXml(string fileName, string xmlns)
    {
      // Xmlns is static per T, so the swap and restore are done under SyncRoot to keep other loads
      // and saves from seeing the temporary value.
      lock (SyncRoot)
      {
        // Remove old xmlns 
        string saveXmlns = DataSerializer<T>.Xmlns;

        DataSerializer<T>.Xmlns = xmlns;
        try
        {
          using (FileStream fs = System.IO.File.OpenRead(fileName))
          {
            XmlReaderSettings settings = new XmlReaderSettings();
            using (XmlReader xr = XmlReader.Create(fs, settings))
            {
              return DataSerializer<T>.ParseXml(xr);
            }
          }
        }
        catch (Exception ex)
        {
          Console.WriteLine("{0}", ex.Message);
        }
        finally
        {
          // Restore the previous namespace on every path, including the early return inside the
          // try.
          DataSerializer<T>.Xmlns = saveXmlns;
        }
        // Reached only when loading failed, so the result is default(T), null for reference types.
        return default(T);
      }
    }
    /// <summary>
    /// The sync root for serialization
    /// </summary>
    public static readonly object SyncRoot = new object();
  }
}
