/*
 * Runs the volumizer plugin's native configuration check at startup and records the result in
 * TaskQueueService.Singleton.PluginsReady. Any exception counts as a failure, and the process PATH
 * is restored whether or not the check succeeds.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;



using TaskQueue.Utils;
using TaskQueue.Common.Utils;
using TaskQueue.Core;



namespace TaskQueue
{
    public class CheckVolumizerConf
    {
        /// <summary>
        /// Native entry point. InitCudaCapacity treats a return value of 0 as success and any other
        /// value as failure.
        /// </summary>
        [DllImport( "VolumizerConf.dll", EntryPoint = "CheckConfigK9000" )]
        public static extern int CheckConfigK9000( string dllPath, string logPath, bool displayConfig );

        public static void InitCudaCapacity()
        {
            int ret = -1;

            var oriPath = Environment.GetEnvironmentVariable( "PATH" );
            try
            {
                var sys = TypeConverter<TaskQueue.Config.Conf, TaskQueueDatabase.volumizerconftype>.Convert( TaskQueue.Config.Plugin.Volumizer.Conf );
                sys.ReplacePathPattern();

                // Adding the executable directory to PATH lets the native library's dependencies
                // load from there during the call. The finally block then puts the original PATH
                // back.
                var path = string.Format( "{0};{1}", oriPath, sys.ExePath.Path );
                Environment.SetEnvironmentVariable( "PATH", path );

                ret = CheckVolumizerConf.CheckConfigK9000( sys.ExePath.Path, sys.AppDataPath.Path, false );
            }
            catch
            {
                ret = 1;
                TraceLog.WriteCritical( (int)MessageId.Services, (int)Verbose.V1, "Plugin Initialization failed", "No Cuda capabilities found" );
            }
            finally
            {
                Environment.SetEnvironmentVariable( "PATH", oriPath );
                TaskQueueService.Singleton.PluginsReady = ret == 0;
            }
        }
    }
}
