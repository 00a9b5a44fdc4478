/*
 * Resolves the service's data directories once, creates them on disk and caches them for later
 * reads. Each property keeps its own lock and SafeString cache, where an empty string means the
 * path is not yet resolved. The first read computes the path, passes it through EnsureDirectory
 * and stores the full name it returns. The paths build on one another: the base data path comes
 * from a registry value or the common application data folder, and AppDataPath appends
 * Services\TaskQueue to it. The database, temp and private-task paths each append one more folder
 * to AppDataPath.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace TaskQueue.Common.Utils
{
  public static class TaskQueuePath
  {
    public static string CommonProgramFilesx86
    {
      get
      {
        // A 64-bit process, or a 32-bit process under WOW64 where PROCESSOR_ARCHITEW6432 is set,
        // reads the x86 variable; any other process reads CommonProgramFiles.
        if (8 == IntPtr.Size
            || (!String.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432"))))
        {
          return Environment.GetEnvironmentVariable("CommonProgramFiles(x86)");
        }
        return Environment.GetEnvironmentVariable("CommonProgramFiles");
      }

    }

    static object twAppDataPathLocker = new object();
    /// <summary>
    /// SafeString.Empty builds a new instance on each read, so every cache field owns a separate
    /// wrapper.
    /// </summary>
    static SafeString appTWDataPath = SafeString.Empty;
    /// <summary>
    /// Synchronized makes all callers wait on the type. TraceLog sets IsTracing around its writes,
    /// and its CSV listener builds its file name from TraceLogPath. Inside a trace write, a failure
    /// to create the directory therefore throws ApplicationException instead of logging again.
    /// Outside one, it logs a critical entry and still returns the full name of the directory it
    /// could not create.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    private static string EnsureDirectory(string path)
    {
      var di = new DirectoryInfo(path);
      try
      {
        if (!di.Exists)
        {
          di.Create();
        }
      }
      catch ( Exception ex )
      {
        if ( TraceLog.IsTracing == false )
        {
          TraceLog.WriteCritical(-1, 0, "TaskQueuePath", string.Format("Can not create directory: {0} ({1})", path, ex.Message));
        }
        else
        {
          Console.WriteLine( ex.Message );
          throw new ApplicationException(String.Format("TaskQueuePath.EnsureDirectory: Can not create directory {0}", path), ex);
        }
      }

      return di.FullName;
    }
    public static string TWAppDataPath
    {

      get
      {
        string path = appTWDataPath.Value;
        lock ( twAppDataPathLocker)
        {
        if (string.Empty == path)
        {
          try
          {
            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Classes\Trophy", false /*Don't Open it with RW access*/);
            if (rk != null)
            {
              path = (string)rk.GetValue("AppDataPath");
              rk.Close();
            }
          }
          catch
          {
            // Ignore: Fall to default path
            path = string.Empty;
          }

          // A missing key, a missing value or a failed registry read all end here and fall back to
          // the TW folder under common application data.
          if (path == null || string.Empty == path)
          {
            string defaultAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            path = Path.Combine(defaultAppData, "TW");
          }
            path = EnsureDirectory(path);
            appTWDataPath.Value = path;
          }
        }
        return path;
      }
    }

    static object appDataPathLocker = new object();
    static SafeString appDataPath = SafeString.Empty;
    public static string AppDataPath
    {
      get
      {
        string path = appDataPath.Value;
        lock ( appDataPathLocker)
        {

        if (string.Empty == path)
        {

          path = TWAppDataPath;
          // For example, a base of C:\ProgramData\TW gives C:\ProgramData\TW\Services\TaskQueue.
          path = Path.Combine(path, "Services");
          path = Path.Combine(path, "TaskQueue");
          path = EnsureDirectory(path);
            appDataPath.Value = path;
        }
        }
        return path;
      }
    }


    static object databasePathLocker = new object();
    static SafeString databasePath = SafeString.Empty;
    public static string DatabasePath
    {
      get
      {
        string path = databasePath.Value;
        lock ( databasePathLocker)
        {
        if (string.Empty == path)
        {
          path = Path.Combine(AppDataPath, "Database");
          path = EnsureDirectory(path);
            databasePath.Value = path;
        }
        }
        return path;
      }
    }


    static object traceLogPathLocker = new object();
    static SafeString traceLogPath = SafeString.Empty;
    public static string TraceLogPath
    {
      get
      {
        string path = traceLogPath.Value;
        lock ( traceLogPathLocker) 
        { 
        if (string.Empty == traceLogPath)
        {
          path = AppDataPath;
          path = EnsureDirectory(path);
            traceLogPath.Value = path;
        }
        }
        return path;
      }
    }
    static object tempDataPathLocker = new object();
    static SafeString tempDataPath = SafeString.Empty;
    public static string TempDataPath
    {
      get
      {
        string path = tempDataPath.Value;
        lock (tempDataPathLocker)
        {
        if (string.Empty == path)
        {
          path = Path.Combine(AppDataPath, "DataTemp");
          path = EnsureDirectory(path);
            tempDataPath.Value = path;
        }
        }
        return path;
      }
    }
    static object keepPrivateTaskPathLocker = new object();
    static SafeString keepPrivateTaskPath = SafeString.Empty;
    public static string KeepPrivateTaskPath
    {
      get
      {
        string path = keepPrivateTaskPath.Value;
        lock ( keepPrivateTaskPathLocker )
        { 
        if (string.Empty == path)
        {
          path = Path.Combine(AppDataPath, "DataKeepPrivateTask");
          path = EnsureDirectory(path);
            keepPrivateTaskPath.Value = path;
        }
        }
        return path;
      }
    }

  }
}
