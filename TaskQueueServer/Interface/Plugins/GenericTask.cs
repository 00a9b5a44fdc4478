/*
 * Runs a plugin task in a separate process. It picks a 32- or 64-bit host executable and plugin
 * DLL, builds a command line from the task's parameter set, starts the host hidden and waits for
 * it to exit. Create points the static RpcService progress and keep-progressing hooks at the new
 * instance. Progress values are raised again as Progress and Status events, and the
 * keep-progressing query returns the negated Cancel flag. A non-zero exit code is thrown as a
 * CancelTaskException when Cancel is set, and as a TaskException otherwise.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.IO;

using TaskQueue.Plugin;
using TaskQueue.Common.Utils;
using TaskQueue.Core;
using TaskQueue.Interface.Plugins;
using TaskQueue.XmlRpc;

namespace TaskQueue.Interface.Plugins
{
    public class GenericTask : ITask
    {
        private string pluginName = string.Empty;
        private TaskQueueDatabase.pluginparamtype taskParam;
        private SafeString param = new SafeString();
        private SafeBoolean cancel = new SafeBoolean( false );

        /// <summary>
        /// Creates a TaskQueue.Interface.Plugins.GenericTask
        /// </summary>
        /// <param name="pluginName">Name of the plugin that runs the task</param>
        /// <returns></returns>
        public static GenericTask Create( string pluginName, TaskQueueDatabase.pluginparamtype taskParam )
        {
            // Without a parameter set there is no command line to build, so Create returns null
            // instead of a task.
            if( taskParam == null ) return null;

            GenericTask ret = new GenericTask();
            ret.PluginName = pluginName;
            ret.taskParam = taskParam;

            // Each Create assigns these static hooks again, so RPC progress and keep-progressing
            // calls go to the task created last.
            RpcService.TaskProgress = ret.OnTaskProgress;
            RpcService.TaskKeepProgressing = ret.OnKeepProgressing;

            return ret;
        }

        public string PluginName
        {
            get { return pluginName; }
            set { pluginName = value; }
        }
        public string Params
        {
            get { return param.Value; }
            set { param.Value = value; }
        }
        #region ITask Members

        // 64-bit OS
        private bool IsSystem64 { get { return Environment.Is64BitOperatingSystem; } }
        // 64-bit Plugin exists
        private bool IsPlugin64
        {
            // Only the presence of the _64 DLL in the plugins directory is checked. For example,
            // plugin TaskStitcher needs TaskStitcher_64.dll.
            get
            {
                return File.Exists( Path.Combine( PluginsDirectory, GetPluginDll( PluginName, true ) ) );
            }
        }
        

        public void Process()
        {
            // The 64-bit host is used only on a 64-bit OS and when the plugin's _64 dll exists;
            // otherwise it falls back to the 32-bit pair.
            var startInfo = GetProcessInfo( pluginName, IsSystem64 && IsPlugin64, taskParam );
            int ret = ExecuteProcess( startInfo, true );

            // Exit code 0 is success. Any other code is thrown with the code attached, and the
            // Cancel flag decides whether it is a cancellation or a generic task error.
            if( ret != 0 )
            {
                if( Cancel )
                {
                    throw new CancelTaskException( string.Format( "GenericTask {0}: Fails", PluginName ), ret );
                }
                else
                {
                    throw new TaskException( string.Format( "GenericTask  {0}: Unkown Error", PluginName ), ret );
                }
            }

            
        }

        #endregion

        #region IProgress Members

        public event ProgressHandler Progress;

        #endregion

        #region ICancelable Members

        public bool Cancel
        {
            // The getter converts the SafeBoolean to bool. OnKeepProgressing returns its negation,
            // so setting Cancel to true makes the keep-progressing answer false.
            get { return cancel; }
            set { cancel.Value = value; }
        }

        #endregion

        #region IStatus Members

        public event StatusHandler Status;

        #endregion

        #region IResult Members

        public event ResultHandler Result;

        #endregion

        #region ILog Members

        public event LogHandler Log;

        #endregion

        #region Internal Methods

        /// <summary>
        /// Raises a Progress event and then a Working status for each progress value. Exceptions
        /// thrown by subscribers are swallowed, so they never reach the RPC callback or
        /// ExecuteProcess.
        /// </summary>
        private void OnTaskProgress( string taskId, double progress )
        {
            try
            {
                if( Progress != null )
                {
                    Progress( this, new ProgressEventArgs( progress, this ) );
                }
                if ( Status != null )
                {
                    Status( this, new TaskQueue.Interface.TaskStatusEventArgs( TaskQueue.Interface.TaskStatusInternal.Working ) );
                } 
            }
            catch
            {
            }
        }

        private bool OnKeepProgressing( string taskId )
        {
            return !Cancel;
        }

        #endregion

        private static string CommonProgramFilesx86
        {
            get
            {
                // IntPtr.Size 8 means a 64-bit process, and PROCESSOR_ARCHITEW6432 is set only for
                // a 32-bit process under WOW64. In both cases the OS is 64-bit, so the x86 common
                // files folder is CommonProgramFiles(x86).
                if ( IntPtr.Size == 8 || ! string.IsNullOrEmpty( Environment.GetEnvironmentVariable( "PROCESSOR_ARCHITEW6432" ) ) )
                    return Environment.GetEnvironmentVariable( "CommonProgramFiles(x86)" );
                else
                    return Environment.GetEnvironmentVariable( "CommonProgramFiles" );

            }
        }

        private static string PluginsDirectory
        {
            get { return Path.Combine( CommonProgramFilesx86, @"Contoso\Services\TaskQueue\Plugins" ); }
        }

        /// <summary>
        /// Example: ("TaskVolumizer", true) gives TaskVolumizer_64.dll, and false gives
        /// TaskVolumizer.dll.
        /// </summary>
        private static string GetPluginDll( string pluginName, bool is64 )
        {
            string suffix = is64 ? "_64" : string.Empty;

            return string.Format( "{0}{1}.dll", pluginName, suffix );
        }

        /// <summary>
        /// Builds the host command line. -L names the plugin DLL, -s gives this server's XML-RPC
        /// endpoint, --id gives the task uid, and each task kind adds its own -D Key=Value pairs.
        /// Returns null for a parameter set of no known kind; ExecuteProcess then fails on the null
        /// and throws a TaskException with code -1.
        /// </summary>
        private static ProcessStartInfo GetProcessInfo( string pluginName, bool is64, TaskQueueDatabase.pluginparamtype taskParam )
        {
            string suffix = is64 ? "_64" : string.Empty;
            string exe = string.Format( "TaskProcess{0}.exe", suffix );

            var ret = new ProcessStartInfo();

            ret.WorkingDirectory = PluginsDirectory;
            ret.FileName = exe;
            var args = new StringBuilder();
            
            args.AppendFormat( " -L {0}", GetPluginDll( pluginName, is64 ) );
            args.AppendFormat( " -s http://{0}:{1}/{2}", XmlRpcServer.Host, XmlRpcServer.Port, XmlRpcServer.ServiceName );
            args.AppendFormat( " --id {0}", QuoteArgument( taskParam.Uid ) );
            if ( taskParam.IsReconstruction )
            {
                var task = taskParam.Reconstruction.Volumizer;

                args.AppendFormat( " -D {0}", QuoteArgument( string.Format( "Path={0}", task.Conf.AppDataPath.Path ) ) );
                // The 64-bit suffix is also appended to the executable path. For example,
                // C:\Volumizer becomes C:\Volumizer_64 when is64 is true.
                args.AppendFormat( " -D {0}", QuoteArgument( string.Format( "ExePath-Path={0}{1}", task.Conf.ExePath.Path, suffix ) ) );
                args.AppendFormat( " -D {0}", QuoteArgument( string.Format( "SourceDirectory-Path={0}", task.Init.SourceDirectory.Path ) ) );
                args.AppendFormat( " -D {0}", QuoteArgument( string.Format( "PluginOutputPath={0}", taskParam.Output.FullName ) ) );
            }
            else if ( taskParam.IsStitcher )
            {
                var task = taskParam.Stitcher.Stitcher;
                // An empty volume list is expanded from the stitcher definition using the task
                // uid. The uid must parse as a Guid, otherwise the Guid constructor throws a
                // FormatException.
                if( task.Volumes.Volume.Count == 0 )
                {
                    task = TaskQueueDatabase.StitcherXml.StitcherToVolume( new Guid( taskParam.Uid ), task );
                }

                for( int i = 0; i < task.Volumes.Volume.Count; i++ )
                {
                    // Inputs are numbered from 1, so two volumes give InputDirectory1 and
                    // InputDirectory2.
                    args.AppendFormat( " -D {0}", QuoteArgument( string.Format( "InputDirectory{0}={1}", i + 1, task.Volumes.Volume[ i ].InputDirectory.Path ) ) );
                }
                args.AppendFormat( " -D {0}", QuoteArgument( string.Format( "OutputDirectory={0}", taskParam.Output.FullName ) ) );

            }
            else if ( taskParam.IsSegmentation )
            {
                var task = taskParam.Segmentation.Segmentation;
                // Segmentation has a single volume. When its input directory is null, it is
                // derived from the segmentation definition.
                if( task.Volumes.Volume.InputDirectory == null )
                {
                    task = TaskQueueDatabase.SegmentationXml.SegmentationToVolume( new Guid( taskParam.Uid ), task );
                }

                args.AppendFormat( " -D {0}", QuoteArgument( string.Format( "InputDirectory={0}", task.Volumes.Volume.InputDirectory.Path ) ) );
                args.AppendFormat( " -D {0}", QuoteArgument( string.Format( "OutputDirectory={0}", taskParam.Output.FullName ) ) );
            }
            else if ( taskParam.IsRegistration )
            {
                var task = taskParam.Registration.Registration;
                if( task.Models.Model.Count == 0 )
                {
                    task = TaskQueueDatabase.RegistrationXml.RegistrationToModels( new Guid( taskParam.Uid ), task );
                }

                for( int i = 0; i < task.Models.Model.Count; i++ )
                {
                    args.AppendFormat( " -D {0}", QuoteArgument( string.Format( "InputDirectory{0}={1}", i + 1, task.Models.Model[ i ].InputDirectory.Path ) ) );
                }
                args.AppendFormat( " -D {0}", QuoteArgument( string.Format( "OutputDirectory={0}", taskParam.Output.FullName ) ) );
            }
            else
            {
                return null;
            }
             
            ret.Arguments = args.ToString();

            return ret;
        }

        /// <summary>
        /// Quotes a value so that the standard Windows command-line parsing reads it back
        /// unchanged. Backslashes are doubled only before a quote or before the closing quote, and
        /// each quote is escaped. Examples: a"b becomes "a\"b", C:\dir\ becomes "C:\dir\\", and
        /// null becomes "".
        /// </summary>
        private static string QuoteArgument( string value )
        {
            var sb = new StringBuilder( "\"" );
            int backslashes = 0;
            foreach( char c in value ?? string.Empty )
            {
                if( c == '\\' ) { backslashes++; continue; }
                // Before an ordinary character, the pending backslashes are written as they are.
                // Before a quote, each one is doubled and one more backslash escapes the quote, so
                // \" becomes \\\".
                sb.Append( '\\', c == '"' ? backslashes * 2 + 1 : backslashes );
                backslashes = 0;
                sb.Append( c );
            }
            // Trailing backslashes are doubled so that they do not escape the closing quote.
            sb.Append( '\\', backslashes * 2 );
            sb.Append( '"' );
            return sb.ToString();
        }

        /// <summary>
        /// Starts the host, blocks until it exits and returns its exit code. A non-zero exit
        /// reports progress 1 to subscribers. Any exception, including a failed start, is logged
        /// and rethrown as a TaskException with code -1.
        /// </summary>
        private int ExecuteProcess( ProcessStartInfo startInfo, bool hidden )
        {
            int ret = 0;
            try
            {
                if( hidden ) startInfo.WindowStyle = ProcessWindowStyle.Hidden;

                int ExitCode;
                using( Process process = System.Diagnostics.Process.Start( startInfo ) )
                {
                    process.WaitForExit();
                    ExitCode = process.ExitCode;
                }
                if ( ExitCode == 0 )
                    TraceLog.WriteVerbose( (int)MessageId.TaskProcessing, (int)Verbose.V1, "GenericTask: ExecuteProcess", "Finished" );
                else
                    TraceLog.WriteError( (int)MessageId.TaskProcessing, (int)Verbose.V1, "GenericTask: ExecuteProcess", "Failed" );

                ret = ExitCode;

                if ( ExitCode != 0 )
                    this.OnTaskProgress( taskParam.Uid, 1d );
            }
            catch( Exception e )
            {
                TraceLog.WriteCritical( (int)MessageId.TaskProcessing, (int)Verbose.V1, "GenericTask: ExecuteProcess", e.Message );
                throw new TaskException( e.Message, -1 );
            }

            return ret;
        }
    }
}
