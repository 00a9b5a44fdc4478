using System;
using System.Xml;
using System.Text;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using TaskQueue.Utils;
using TaskQueueImport.Data;

namespace TaskQueue.Utils
{
    /// <summary>
    /// XML helpers for T. Xmlns is static for each closed type T and shared by all threads; LoadXml
    /// and SafeTableSerializer change it under SyncRoot and restore it afterwards.
    /// </summary>
    public class DataSerializer<T>
    {
        public static readonly object SyncRoot = new object();

        #region Define the path directory to save or load object
        private static string xmlns = string.Empty;
        static public string Xmlns
        {
            set { DataSerializer<T>.xmlns = value; }
            get { return DataSerializer<T>.xmlns; }
        }
        #endregion
        
        #region Defines usefull data serializer to output to XML object Specification
        /// <summary>
        /// The empty prefix mapped to an empty URI keeps the xsi and xsd declarations out of the
        /// output. When Xmlns is non-empty, it is added under the same empty prefix.
        /// </summary>
        protected static XmlSerializerNamespaces NS
        {
            get
            {
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();

                ns.Add("", "");
                if (String.Empty != DataSerializer<T>.Xmlns)
                    ns.Add("", DataSerializer<T>.Xmlns);
                return ns;
            }
        }

        /// <summary>
        /// A new serializer is built on each access with the current Xmlns as its default
        /// namespace, so a change to Xmlns takes effect on the next call.
        /// </summary>
        public static XmlSerializer XmlSerializer
        {
            get { return new XmlSerializer(typeof(T), xmlns); }
        }
        #endregion

        #region  Convert Object to XML representation
        /// <summary>
        /// Uses XMLSerializer to the object to XML with UTF-8 has a default encoding
        /// </summary>
        /// <param name="data">The object containing the data</param>
        /// <returns>An XML representation of the object</returns>
        static public string ToXml(T data)
        {
            return ToXml(data, Encoding.UTF8);
        }
        /// <summary>
        /// Uses XMLSerializer to the object to XML
        /// </summary>
        /// <param name="data">The object containing the data</param>
        /// <param name="encoding">The Encoding represented by </param>
        /// <returns>An XML representation of the object</returns>
        static public string ToXml(T data, Encoding encoding)
        {
            // Writes to bytes and decodes them with the same encoding, so the XML declaration
            // names that encoding. The StreamReader detects the UTF-8 preamble the StreamWriter
            // wrote and drops it, so the string starts at '<'.
            string output = string.Empty;
            byte[] arr = null;
            using (MemoryStream ms = new MemoryStream())
            {
                // The writer must be disposed before ToArray so its buffered text reaches the
                // stream. Disposing it also closes ms.
                using (TextWriter tw = new StreamWriter(ms, encoding))
                {
                    ToXml(data, tw);
                }
                ms.Close();
                // ToArray still works on a closed MemoryStream.
                arr = ms.ToArray();
            }
            
            using (MemoryStream msr = new MemoryStream(arr, false))
            {
                using (TextReader tr = new StreamReader(msr, encoding))
                {
                    output = tr.ReadToEnd();
                }
            }
            return output;
        }
        /// <summary>
        /// Serializes the Object to XML with the built in serializer.
        /// </summary>
        static public void ToXml(T data, TextWriter tw)
        {
            // Under SyncRoot, so a namespace swapped for a moment by LoadXml is never read here.
            lock (SyncRoot)
                XmlSerializer.Serialize(tw, data, NS);
        }
        /// <summary>
        /// Serializes the Object to XML with the built in serializer.
        /// </summary>
        static public void ToXml(T data, XmlWriter xw)
        {
            lock (SyncRoot)
                XmlSerializer.Serialize(xw, data, NS);
        }
        #endregion

        #region Parse an XML string to rebuild the object
        /// <summary>
        /// Parses an XML string to rebuild an Object
        /// </summary>
        /// <param name="xml">XML String representation of Object</param>
        /// <returns>An Instance of Object</returns>
        static public T ParseXml(string xml)
        {
            // Any failure is written to the console and gives default(T), which is null for
            // reference types. A null xml makes StringReader throw, and that case ends the same
            // way.
            T output;
            try
            {
                using (StringReader sr = new StringReader(xml))
                {
                    output = ParseXml(sr);
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.StackTrace);
                Console.WriteLine("DataSerializer.ParseXml");
                Console.WriteLine(exc.Message);
                output = default(T);
            }
            return output;
        }
        /// <summary>
        /// Parses an XML string to rebuild an Object
        /// </summary>
        /// <param name="xml">XML String representation of Object</param>
        /// <returns>An Instance of Object</returns>
        static public T ParseXml(TextReader sr)
        {
            // Unlike the string overload, this lets exceptions reach the caller.
            lock (SyncRoot)
                return (T)XmlSerializer.Deserialize(sr);
        }
        /// <summary>
        /// Parses an XML string to rebuild an Object
        /// </summary>
        /// <param name="xml">XML String representation of Object</param>
        /// <returns>An Instance of Object</returns>
        static public T ParseXml(XmlReader xr)
        {
            lock (SyncRoot)
                return (T)XmlSerializer.Deserialize(xr);
        }
        #endregion

        #region Save and Load
        /// <summary>
        /// Save a XML representation of data to a file
        /// </summary>
        /// <param name="fileName">the destination path</param>
        /// <param name="data">The instance of object </param>
        static public void SaveXml(string fileName, T data)
        {
            // FileMode.Create truncates an existing file before writing. Errors are printed to the
            // console and rethrown, so the caller knows the file was not written.
            try
            {
                using (FileStream fs = System.IO.File.Open(fileName, FileMode.Create))
                {
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Encoding = Encoding.UTF8;
                    settings.Indent = true;
                    using (XmlWriter xw = XmlWriter.Create(fs, settings))
                    {
                        ToXml(data, xw);
                    }
                }
            }
            catch (Exception exc)
            {
                System.Console.WriteLine("{0}", exc.Message);
                throw;
            }
        }

        /// <summary>
        /// Load a XML representation of data from a file
        /// </summary>
        /// <param name="fileName">the destination path</param>
        /// <param name="data">The instance of object </param>
        static public T LoadXml(string fileName)
        {
            // Reads with the current Xmlns, the namespace SaveXml writes with.
            return LoadXml(fileName, DataSerializer<T>.Xmlns);
        }

        /// <summary>
        /// Load a XML representation of data from a file
        /// </summary>
        /// <param name="fileName">the destination path</param>
        /// <param name="data">The instance of object </param>'
        /// <param name="xmlns">The Xml namespace that identify the data</param>
        static public T LoadXml(string fileName, string xmlns)
        {
            // Xmlns is changed under SyncRoot because the XmlSerializer property reads it. The
            // finally block restores the earlier value whether parsing succeeds or fails.
            lock (DataSerializer<T>.SyncRoot)
            {
                string buffer = DataSerializer<T>.Xmlns;
                DataSerializer<T>.Xmlns = xmlns;
                try
                {
                    using (FileStream fs = File.OpenRead(fileName))
                    {
                        XmlReaderSettings settings = new XmlReaderSettings();
                        using (XmlReader xr = XmlReader.Create(fs, settings))
                        {
                            // Returning from inside the using still runs the finally block, so
                            // Xmlns is restored.
                            return ParseXml(xr);
                        }
                    }
                }
                catch (Exception exc)
                {
                    System.Console.WriteLine("{0}", exc.Message);
                }
                finally
                {
                    DataSerializer<T>.Xmlns = buffer;
                }
            }
            // Reached only after an exception; a missing file or a namespace mismatch ends here.
            return default(T);
        }
        #endregion
    }

    /// <summary>
    /// Saves and loads T with a side file named fileName plus ".backup". On load, a leftover backup
    /// is taken as the last good copy and restored over the main file.
    /// </summary>
    public class SafeTableSerializer<T> where T: new()
    {

        #region Defines usefull methods to hides backup file instead of the table

        #region Remove File and backup file
        /// <summary>
        /// Remove the file and the backup file for the table entry
        /// </summary>
        /// <param name="fileName">the table's File name</param>
        public static void RemoveEntryAndBackup(string fileName)
        {
            // Files that do not exist are skipped; other delete errors reach the caller.
            System.Console.WriteLine("Removing: {0}", fileName);
            if (System.IO.File.Exists(fileName))
                File.Delete(fileName);
            fileName = GetBackupFile(fileName);
            if (System.IO.File.Exists(fileName))
                File.Delete(fileName);
        }

        #endregion

        #region Retrieve file path for backup
        /// <summary>
        /// Build the backup file name and backup directory for specified fileName 
        /// </summary>
        /// <param name="fileName">the preference file name</param>
        /// <returns>backupFile the backup file Name for preference</returns>
        public static string GetBackupFile(string fileName)
        {
            // For example, "prefs.xml" gives "prefs.xml.backup".
            return (string.Format("{0}.backup", fileName));
        }
        #endregion
        #endregion


        #region Defines the layer to save and load the table

        /// <summary>
        /// Load a XML representation of data from a file
        /// </summary>
        /// <param name="fileName">the destination path</param>
        /// <param name="table">The instance of object </param>
        static public T LoadXml(string fileName)
        {
            T result;
        //Settle up result
        #region Prepare result
            if (null != default(T))
            {
                result = default(T);
            }
            else
            {
                result = new T();
            }
        #endregion
            string backupFile = GetBackupFile(fileName);
            try
            {
                // A non-empty backup replaces the main file. An empty backup cannot be used and is
                // deleted.
                if (System.IO.File.Exists(backupFile))
                {
                    System.IO.FileInfo fi = new FileInfo(backupFile);
                    if (fi.Length > 0)
                        File.Copy(backupFile, fileName, true);
                    else
                        fi.Delete();
                }
                // FileInfo.Length throws FileNotFoundException if the file is missing, so a
                // missing file gives default(T) through the catch, not the new T prepared above.
                System.IO.FileInfo fn = new FileInfo(fileName);

                // A zero-length main file is deleted rather than parsed, which keeps the prepared
                // result.
                if (fn.Length > 0)
                    result = DataSerializer<T>.LoadXml(fileName, "trophy");
                else
                    fn.Delete();
                // File.Delete does not throw when the backup is already gone.
                File.Delete(backupFile);
            }
            catch
            {
                result = default(T);
            }
            return result;
        }

        /// <summary>
        /// Save a XML representation of table to a file
        /// </summary>
        /// <param name="fileName">the destination path</param>
        /// <param name="table">The instance of object </param>
        static public bool SaveXml(string fileName, T table)
        {
            // Always writes with the "trophy" namespace, which LoadXml reads with.
            return SaveXml(fileName, table, "trophy");
        }

        /// <summary>
        /// Save a XML representation of table to a file
        /// </summary>
        /// <param name="fileName">the destination path</param>
        /// <param name="table">The instance of object </param>'
        /// <param name="xmlns">The Xml namespace that identify the data</param>
        static private bool SaveXml(string fileName, T table, string xmlns)
        {
            bool result = false;
            // Uses DataSerializer<T>'s lock, the same one its LoadXml takes, because both change
            // the static Xmlns.
            lock(DataSerializer<T>.SyncRoot)
            {
                string buffer = DataSerializer<T>.Xmlns;
                string backupFile = SafeTableSerializer<T>.GetBackupFile(fileName);
                DataSerializer<T>.Xmlns = xmlns;
                try
                {
                    // An existing backup is kept, not overwritten, because it may be the last good
                    // copy from an earlier interrupted save.
                    if (System.IO.File.Exists(fileName) && !System.IO.File.Exists(backupFile))
                        File.Copy(fileName, backupFile);
                    DataSerializer<T>.SaveXml(fileName, table);
                    File.Delete(backupFile);
                    result = true;
                }
                catch
                {
                    result = false;
                }
                finally
                {
                    DataSerializer<T>.Xmlns = buffer;
                }
            }
            return result;
        }
        #endregion
    }


    public class BinarySerializer<T>
    {
        /// <summary>
        /// Deep copy through a BinaryFormatter round trip. T and everything it references must be
        /// [Serializable], or Serialize throws.
        /// </summary>
        public static T Clone(T t)
        {
            BinaryFormatter bf = new BinaryFormatter();
            using (MemoryStream ms = new MemoryStream())
            {
                bf.Serialize(ms, t);
                ms.Flush();
                // Deserialize reads from the current position, so the stream is rewound first.
                ms.Position = 0;
                return (T)bf.Deserialize(ms);
            }
        }
    }
}
