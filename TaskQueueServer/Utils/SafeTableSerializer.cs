using System;
using System.IO;

namespace TaskQueue.Utils
{
  /// <summary>
  /// Generic safe typed XmlSerializer for Table objects
  /// with safe saves 
  /// <remarks>
  /// only used for small files that are saved frequently.
  /// it need to create a freeze instance when deserialize a dead object 
  /// if tablename exists.
  /// It always make a backup of the previous file when saving to a new
  /// Because a server low level failure could occure during save to disk.
  /// small file usage: Tables from database. 
  /// backup every save to a new file to avoid a lost serialisation
  /// don't write or save anything in the Table class it self.
  /// </remarks>
  /// </summary>
  /// <typeparam name="T"></typeparam>
  public class SafeTableSerializer<T> where T : new()
  {
    /// <summary>
    /// fixing a bad table ase.
    /// </summary>
    /// <param name="fileName"></param>
    public static void RemoveEntryAndBackup(string fileName)
    {
      Console.WriteLine("Removing: {0}", fileName);
      // Deleting a missing file would be harmless, the check only skips the call.
      if (File.Exists(fileName))
      {
        File.Delete(fileName);
      }
      // Must also remove backup, otherwise the backup replaces the real file
      fileName = GetBackupFile(fileName);
      if (File.Exists(fileName))
      {
        File.Delete(fileName);
      }
    }
    /// <summary>
    /// Gets the backup file.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    /// <returns></returns>
    public static string GetBackupFile(string fileName)
    {
      // The backup sits next to the file, for example "tables.xml" becomes "tables.xml.backup".
      return string.Format("{0}.backup", fileName);
    }
    /// <summary>
    /// Loads the XML.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    /// <returns></returns>
    public static T LoadXml(string fileName)
    {
      T table;
      // For value types default(T) is not null, so the default value is used; reference types get
      // a fresh instance as the fallback.
      if (default(T) != null)
      {
        table = default(T);// No default constructor allowed
      }
      else
      {
        table = new T();
      }
      // create a refence,
      // we don't know if it will succeed
      // and if we need it

      // test if the backup exists
      string backupFile = SafeTableSerializer<T>.GetBackupFile(fileName);
      try
      {
        // A backup left over means the last save did not complete, so a non-empty backup is
        // restored over the main file before loading.
        if (File.Exists(backupFile))
        {
          // Check if backup is empty
          // must be capable of handling manual formatting of backup data
          FileInfo fiBackup = new FileInfo(backupFile);
          if (fiBackup.Length > 0)
          {
            File.Copy(backupFile, fileName, true);
          }
          else
          {
            fiBackup.Delete(); // Remove empty backup
          }
        }
        // check for 0 bytes file
        // must be capable of handling manual formatting and recovery of file
        FileInfo fiOriginal = new FileInfo(fileName);
        // FileInfo.Length throws FileNotFoundException when the file does not exist, which lands
        // in the catch and yields default(T).
        if (fiOriginal.Length > 0)
        {
          // try to Load the xml file to a type T
          table = DataSerializer<T>.LoadXml(fileName, "trophy");
        }
        else
        {
          fiOriginal.Delete(); // remove the empty file
        }
        // the loading and parsing wente well, 
        // so it must be save to delete the backup file.
        File.Delete(backupFile);
      }
      catch
      {
        // the loading mut have failed
        // or the data froms is invalid.
        table = default(T);
      }
      return table;
    }

    /// <summary>
    /// Saves the XML.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    /// <param name="table">The table.</param>
    /// <returns></returns>
    public static bool SaveXml(string fileName, T table)
    {
      return SaveXml(fileName, table, "trophy");
    }
    /// <summary>
    /// Saves the XML.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    /// <param name="table">The table.</param>
    /// <param name="xmlns">The xmlns.</param>
    /// <returns></returns>
    private static bool SaveXml(string fileName, T table, string xmlns)
    {
      bool success = false;
      // now get the original to ref below
      lock (DataSerializer<T>.SyncRoot)
      {
        string saveXmlns = DataSerializer<T>.Xmlns;
        string backupFile = SafeTableSerializer<T>.GetBackupFile(fileName);
        DataSerializer<T>.Xmlns = xmlns;
        try
        {
          // An existing backup is kept rather than overwritten, since it holds the last state
          // known to be good.
          if (File.Exists(fileName) && !File.Exists(backupFile))
          {
            // make a backup always
            File.Copy(fileName, backupFile);
          }
          // now try save it
          DataSerializer<T>.SaveXml(fileName, table);
          // the saving succeced so 
          // delete the backup file
          File.Delete(backupFile);
          success = true;
        }
        catch
        {
          success = false;
        }
        finally
        {
          DataSerializer<T>.Xmlns = saveXmlns;
        }
      }
      return success;
    }
  }
}
