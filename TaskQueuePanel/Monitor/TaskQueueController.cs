/*
 * Runs a background loop that keeps a task queue server process running and turns the native
 * queue's XML replies into TaskInfo lists for subscribers. Start marks the controller as running
 * and opens an HTTP endpoint that serves the latest list. It then repeats StartServer and
 * RefreshTaskInfos, pausing YieldTime between passes, until StopAsync clears the running flag.
 * Each refresh reads the queue status and parses the pending tasks, adding patient names and
 * progress. It then raises NewTaskInfo, and the controller's own handler stores that list for the
 * HTTP endpoint. The running flag, the started server process and the polling timestamps are
 * static and shared through the singleton.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using TaskQueue.Bouncer;
using TaskQueue.Common.Utils;
using TaskQueue.Monitor.Data;
using TaskQueue.Utils;

using TaskQueueImport.Commands;
using TaskQueueImport.Data;

using TaskQueueCallback;
using TaskStatus = TaskQueue.Monitor.Data.TaskStatus;

namespace TaskQueue.Monitor
{
	public class TaskQueueController : IDisposable
	{
        #region winapi

        private const uint WM_QUERYENDSESSION = 0x0011;
        private const uint ENDSESSION_LOGOFF = 0x80000000;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern uint SendMessage(IntPtr hWnd, uint Msg, uint wParam, uint lParam);

        public struct SECURITY_ATTRIBUTES
        {
            public int length;
            public IntPtr lpSecurityDescriptor;
            public bool bInheritHandle;
        }
        
        public struct STARTUPINFO
        {
            public uint cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public uint dwX;
            public uint dwY;
            public uint dwXSize;
            public uint dwYSize;
            public uint dwXCountChars;
            public uint dwYCountChars;
            public uint dwFillAttribute;
            public uint dwFlags;
            public short wShowWindow;
            public short cbReserved2;
            public IntPtr lpReserved2;
            public IntPtr hStdInput;
            public IntPtr hStdOutput;
            public IntPtr hStdError;
        }
 
        public struct PROCESS_INFORMATION 
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public uint dwProcessId;
            public uint dwThreadId;
        }

        [DllImport("kernel32.dll")]
        static extern bool CreateProcess(string lpApplicationName,
                                         string lpCommandLine,
                                         IntPtr lpProcessAttributes,
                                         IntPtr lpThreadAttributes,
                                         bool bInheritHandles,
                                         uint dwCreationFlags,
                                         IntPtr lpEnvironment,
                                         string lpCurrentDirectory,
                                         ref STARTUPINFO lpStartupInfo,
                                         out PROCESS_INFORMATION lpProcessInformation);
        #endregion

        class SafeDateTime : SafeValue<System.DateTime>
        {
            public SafeDateTime(System.DateTime value)
            {
                Value = value;
            }
        }
        
        public class SafeTaskStatus : SafeValue<TaskQueue.Monitor.Data.TaskStatus>
        {
            public SafeTaskStatus(TaskQueue.Monitor.Data.TaskStatus value)
            {
                Value = value;
            }
        }
        
		/// <summary>
		/// The polling timestamps start in the past, 1 s and 3 s, which is longer than the 500 ms
		/// and 1500 ms throttles, so the first process check and the first server start are not
		/// skipped.
		/// </summary>
		static TaskQueueController()
		{
          instance = null;
          instanceLocker = new Object();
          isRunning = new SafeBoolean(false);
          syncRoot = new object();
          yieldTime = new SafeInteger(100);
          refreshTaskInfosLocker = new object();
          lastServerPolling = DateTime.Now.AddSeconds(-1);
          isServerInstanceRunning = false;
          lastStartServerPolling = DateTime.Now.AddSeconds(-3);
          server = null;
		}

		private TaskQueueController()
		{
		}
		
		private static TaskQueueController instance; 
        private static readonly Object instanceLocker;
        
		public static TaskQueueController Singleton 
		{
            get 
            {
                // Creation happens under the lock, so concurrent first reads share one instance.
                lock (instanceLocker)
                {
                    instance = instance ?? new TaskQueueController();
                }
                return instance;
            }
        }
        
        private Thread thread = null;
        
        /// <summary>
        /// Each call starts a new thread on Start. Because Start holds the instance lock for its
        /// whole loop, a second thread waits on that lock instead of running alongside the first.
        /// </summary>
        public void StartAsync()
        {
			thread = new Thread(Start);
			thread.IsBackground = true;
			thread.Name = "TaskQueueController";
			thread.Priority = ThreadPriority.Normal;
			thread.Start();
		}

        private static TaskInfosHandlerSync newTaskInfoTarget = null;

        /// <summary>
        /// Synchronized accessors on a static event lock on the type, which is the same lock that
        /// the static StartServer takes.
        /// </summary>
        public static event TaskInfosHandlerSync NewTaskInfo
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                newTaskInfoTarget += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                newTaskInfoTarget -= value;
            }
        }
        TaskInfoCollection bouncerTaskInfo = new TaskInfoCollection();

        /// <summary>
        /// The getter hands out a copy, so the HTTP thread serializes a list that the refresh
        /// thread cannot change underneath it. The setter replaces the contents under the same
        /// lock, and a null value throws.
        /// </summary>
        public TaskInfoCollection BouncerTaskInfo
        {
            get
            {
                TaskInfoCollection result = new TaskInfoCollection();
                lock (this.bouncerTaskInfo)
                {
                	result.AddRange(this.bouncerTaskInfo.ToArray());
                }
                return result;
            }
            set
            {
                lock (this.bouncerTaskInfo)
                {
                    this.bouncerTaskInfo.Clear();
                    this.bouncerTaskInfo.AddRange(value.ToArray());
                }
            }
        }

        /// <summary>
        /// Adds no wait handles, so FireNewTaskInfo does not block on this handler's account. The
        /// status argument is not used.
        /// </summary>
        void OnNewTaskInfo(TaskQueueStatus status, TaskInfos taskInfos, List<System.Threading.WaitHandle> waitHandles)
        {
            this.BouncerTaskInfo = taskInfos.Infos;
        }

        /// <summary>
        /// The HttpServer here is a local variable, separate from the static Process field also
        /// named server. Subscribing to the static event means every refresh updates what the
        /// endpoint serves.
        /// </summary>
        void RegisterBouncer()
        {
            HttpServer server;
            server = HttpServer.ServerStart("*", 8001, ".");
            server.urlRewrite += OnUrlRewrite;
            Monitor.TaskQueueController.NewTaskInfo += OnNewTaskInfo; 
        }

        /// <summary>
        /// Whatever file is requested, the reply is the serialized current task list. The length
        /// passed to writeSuccess is the UTF-8 byte count, not the character count, so a two-byte
        /// character such as "é" counts as 2. On an exception the method returns 0.
        /// </summary>
        int OnUrlRewrite(HttpServer server,
                          HttpProcessor processor,
                          System.Net.Sockets.NetworkStream ns, 
                          System.IO.FileInfo fileName)
        {
            
            int textLength = 0;
            try
            {
                System.Text.Encoding enc = System.Text.Encoding.UTF8;
                Data.TaskInfos taskInfos = new TaskInfos();
                taskInfos.Infos = this.BouncerTaskInfo;
                string xmlTaskInfos = DataSerializer<TaskInfos>.ToXml(taskInfos);
                textLength = enc.GetByteCount(xmlTaskInfos);
                processor.writeSuccess(textLength);
                byte[] buf = enc.GetBytes(xmlTaskInfos);
                ns.Write(buf, 0, buf.Length);
            }
            catch
            {
                textLength = 0;
            }
            
            return textLength;
        }
        
        public static bool IsRunning
        {
            get
            {
                // Reads through SafeBoolean's implicit conversion, under that value's own lock.
                return isRunning;
            }
		}

        #region filter/sort
        
        SafeString filter = new SafeString(String.Empty);

        public string Filter
        {
            get
            {
                return filter.Value;
            }
            set
            {
                filter.Value = value;
            }
        }
        
        /// <summary>
        /// Sort TaskInfo by DateTime
        /// </summary>
        static int SortTaskInfobyAscendingDate(TaskInfo t1, TaskInfo t2)
        {
            return t1.Date.CompareTo(t2.Date);
        }

        /// <summary>
        /// Sort TaskInfo by DateTime
        /// </summary>
        static int SortTaskInfobyDescendingDate(TaskInfo t1, TaskInfo t2)
        {
            return t2.Date.CompareTo(t1.Date);
        }

        static int SortTaskbyAscendingDate(TaskQueueImport.Data.Task t1, TaskQueueImport.Data.Task t2)
        {
            return t1.Date.CompareTo(t2.Date);
        }


        private bool reverseSort = true;

        public bool ReverseSort
        {
            get { return reverseSort; }
            // Setting the value starts a refresh, which does nothing unless the loop is running.
            set 
            { 
                reverseSort = value;
                this.RefreshTaskInfosAsync();
            }
        }

	    private int maxTaskCount = 400;

        public int MaxTaskCount
        {
            get { return maxTaskCount; }
            set { maxTaskCount = value; }
        }
        #endregion

        /// <summary>
        /// Every call starts a separate thread. The lock in RefreshTaskInfos makes these threads
        /// run one after another, and one after the loop's own refresh. A failure to start the
        /// thread is ignored.
        /// </summary>
        public void RefreshTaskInfosAsync()
        {
            if( ! IsRunning ) return;
            try
            {
                new System.Threading.Thread(this.RefreshTaskInfos)
                {
                    IsBackground = true,
                    Name         = "RefreshTaskInfosAsync",
                    Priority     = ThreadPriority.Normal
                }.Start();
            }
            catch 
            {
            }
        }

		/// <summary>
		/// Handlers may add WaitHandles to the list. After the handler chain returns, or one
		/// handler throws and stops the chain, this thread blocks until every added handle is
		/// signaled. That thread is the refresh thread, which holds the refresh lock.
		/// </summary>
		private static void FireNewTaskInfo(TaskQueueStatus status, TaskInfos taskInfos)
        {
        	if (newTaskInfoTarget == null) 
        	{
        	    return;
        	}
        	
#region #4301
            taskInfos = taskInfos ?? new TaskInfos();
#endregion #4301

            List<System.Threading.WaitHandle> waitHandles = new List<System.Threading.WaitHandle>();
            
            try
            {
                newTaskInfoTarget(status, taskInfos, waitHandles);
            }
            catch(System.Exception e)
            {
                Console.WriteLine(e.Message);
            }
            finally
            {
                if (waitHandles.Count > 0)
                {
                    WaitHandle.WaitAll(waitHandles.ToArray());
                }
            }
		}

        static readonly object refreshTaskInfosLocker;

        /// <summary>
        /// The reply is compared as a whole string: "Ok" gives Active and "Pause" gives Suspended.
        /// Anything else, including the empty string from a failed native call, gives Off.
        /// </summary>
        public TaskQueueStatus TaskQueueStatus
        {
            get
            {
                TaskQueueStatus result = TaskQueueStatus.Off;
#region #2643
				lock (syncRoot)
#endregion #2643
				{
					try
					{
						switch( TaskQueueManagement.Status )
						{
							case "Ok"   : result = TaskQueueStatus.Active;   break;
							case "Pause": result = TaskQueueStatus.Suspended; break;
							case "Ko"   : 
							default     : result = TaskQueueStatus.Off;       break;
						}
					}
					catch
					{
						result = TaskQueueStatus.Off;
					}
				}
                return result;
            }
        }

        /// <summary>
        /// The status is converted by its name. If that name is not a TaskStatus member, TaskInfo
        /// keeps its own default status. Only Macro tasks trigger the extra patient-info query.
        /// </summary>
        TaskInfo GetTaskInfo(TaskQueueImport.Data.Task t)
        {
            TaskInfo ret = new TaskInfo();
            ret.Guid = t.Uid;
            ret.Date = t.Date;
            ret.Type = t.Type.ToString();
            ret.ErrorCode = t.ErrorCode;
            ret.PriorityLevel = t.PriorityLevel;

            TaskStatus status = ret.TaskStatus;
            if (EnumHelper<TaskStatus>.Parse(t.Status.ToString(),
                             out status, status))
            {
                ret.TaskStatus = status;
            }

            if (t.Type == TaskType.Macro)
            {
                FillPatientInfo(ret);
            }
            return ret;
        }

        /// <summary>
        /// Caches the raw task-info reply by task id. Entries are only added here, never removed.
        /// Access is serialized because FillPatientInfo runs only inside RefreshTaskInfos, under
        /// refreshTaskInfosLocker.
        /// </summary>
        Dictionary<Guid, String> patientName = new Dictionary<Guid, String>();

        void FillPatientInfo(TaskInfo ret)
        {
            if (ret == null || Guid.Empty == ret.Guid)
            {
                return;
            }
            Guid id = ret.Guid;
            // Only non-empty replies are cached, so a failed lookup is asked again on the next
            // refresh.
            if (!patientName.ContainsKey(id))
            {
                var info = TaskQueueMonitor.GetTaskInfo(id) ?? string.Empty;
                if( String.Empty != info )
                {
                    patientName.Add(id, info);
                }
            }

            string lastName = "N/A";
            string firstName = string.Empty;
            string name = string.Empty;
            try
            {
                name = patientName[id];
                // Very patchy!! bad XML doc cause a XML exception.
                name = name.Replace("\"trophy\"", "\"\"");
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(name);
                XmlNode node;
                // A missing Patient/Name node makes the attribute access below throw, which leads
                // to the catch.
                node = doc.SelectSingleNode("//Patient/Name");
                if (node.Attributes["Family"] != null)
                {
                    lastName = node.Attributes["Family"].InnerText;
                }
                if (node.Attributes["Given"] != null)
                {
                    firstName = node.Attributes["Given"].InnerText;
                }
            }
            catch (Exception)
            {
                // No cached entry when the lookup answered nothing: the name stays "N/A".
                patientName.TryGetValue(id, out firstName);
            }
            // Family "A" and Given "B" give "A B". With no Given, the result is "A " and then,
            // after Trim, just "A".
            name = string.Format("{0} {1}", lastName, firstName);
            ret.PatientName = name.Trim();
        }

        /// <summary>
        /// Expects task elements as the children of the root's first grandchild, in document order.
        /// A parse error is logged and the tasks parsed so far are returned. The serializer's Xmlns
        /// is static, so it is set only for the parse and reset to empty in the finally.
        /// </summary>
        List<TaskQueueImport.Data.Task> ParseTaskList(string xmlTasks)
        {
            List<TaskQueueImport.Data.Task> tasks = new List<TaskQueueImport.Data.Task>();
			TaskQueue.Utils.DataSerializer<TaskQueueImport.Data.Task>.Xmlns = "trophy";
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(xmlTasks);
				if (doc.DocumentElement.FirstChild.FirstChild.HasChildNodes)
				{
					foreach (XmlNode node in doc.DocumentElement.FirstChild.FirstChild.ChildNodes)
					{
						var task = TaskQueue.Utils.DataSerializer<TaskQueueImport.Data.Task>.ParseXml(node.OuterXml);
						tasks.Add(task);
					}
				}
			}
			catch (Exception ex)
			{
                TraceLogDialog.Log(ex.StackTrace);
				TraceLogDialog.Log(ex.Message);
			}
			finally
			{
				TaskQueue.Utils.DataSerializer<TaskQueueImport.Data.Task>.Xmlns = string.Empty;
			}

            return tasks;
        }

        static double ParseProgressAttribute(XmlNode node)
        {
            double result = 0d;
            // Uses invariant culture, so "0.5" parses the same on any machine. A text that fails
            // to parse leaves 0. A missing Progress attribute throws, and the caller catches it.
            Double.TryParse(node.Attributes["Progress"].Value,
                            NumberStyles.Number,
                            CultureInfo.InvariantCulture,
                            out result);
            return result;
        }

        static string ParseDependenciesAttribute(XmlNode node)
        {
            string result;
            // An element with no attributes gives "". An element with attributes but no TaskId
            // throws.
            if (node.Attributes.Count > 0)
            {
                result = node.Attributes["TaskId"].Value;
            }
            else result = "";
            return result;
        }

        public static int YieldTime
        {
            get
            {
                return yieldTime.Value; 
            }
            set 
            {
                // Values below 100 ms are raised to 100, so setting 20 stores 100.
                yieldTime.Value = Math.Max(100, value);
            }
        }

        /// <summary>
        /// Synchronized on an instance method locks the singleton for the whole loop.
        /// SetRunningAtomic takes the same lock again on this thread, which works because the lock
        /// is reentrant. Any exception in one pass is printed, and the loop continues after the
        /// pause.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        void Start()
        {
            if (!SetRunningAtomic())
            {
                return;
            }
            RegisterBouncer();

            while (isRunning)
            {
                try
                {
                    StartServer();
                    RefreshTaskInfos();
                }
                catch( Exception e)
                {
                    Console.WriteLine(e.Message);
                }
                finally
                {
                    Thread.Sleep(YieldTime);
                }
            }
        }
        
        private static DateTime lastServerPolling;
        private static bool isServerInstanceRunning;

        /// <summary>
        /// A process scan costs time, so its result is reused for 500 ms: a read at 0 ms scans, a
        /// read at 300 ms returns the cached value, and a read at 600 ms scans again.
        /// </summary>
        public static bool IsServerInstanceRunning
        {
            get
            {
                if ((DateTime.Now - lastServerPolling).TotalMilliseconds < 500)
                {
                    return isServerInstanceRunning;
                }
                string serverInstanceName = "TaskQueueServer";
                isServerInstanceRunning = IsApplicationInstanceRunning(serverInstanceName);
                lastServerPolling = DateTime.Now;
                return isServerInstanceRunning;
            }
        }
        
        static DateTime lastStartServerPolling;
        private static Process server;

        /// <summary>
        /// Only the process that ProcessStart launched is affected. The field is cleared even if
        /// Kill throws.
        /// </summary>
        public static void KillServer()
        {
            try
            {
                if (TaskQueueController.server != null)
                {
                    TaskQueueController.server.Kill();
                }
            }
            catch
            {
            }
            finally
            {
                TaskQueueController.server = null;
            }
        }
        
        /// <summary>
        /// Runs at most once per 1500 ms. The timestamp is updated only when a launch was tried, so
        /// while the server runs, every call reaches the cached process check. The server folder is
        /// resolved against the current directory, and the current directory itself is used when
        /// "..\Server\" does not exist. The message box is modal, so the polling thread waits until
        /// it is closed.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void StartServer()
        {
            try
            {
                TimeSpan deltaTime = DateTime.Now - lastStartServerPolling;
                if (deltaTime.TotalMilliseconds < 1500)
                {
                    return;
                }

                if (IsServerInstanceRunning)
                {
                    return;
                }

                string exePath = @"..\Server\";

                if( ! System.IO.Directory.Exists(exePath) )
                {
                    exePath = ".";
                }
                exePath = new System.IO.DirectoryInfo(exePath).FullName;
                string exeTarget = System.IO.Path.Combine(exePath, "TaskQueueServer.exe");
                if( System.IO.File.Exists(exeTarget) )
                {
                    ProcessStart(exePath, exeTarget);
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(
                    String.Format("Server not found: {0}", exeTarget), "Error");
                }

                lastStartServerPolling = DateTime.Now;
            }
            catch
            {
            }
        }

       void CreateProcess(string exePath, string exeTarget)
       {
            STARTUPINFO si = new STARTUPINFO();
            PROCESS_INFORMATION pi = new PROCESS_INFORMATION();

            CreateProcess(null,
                         exeTarget,
                         IntPtr.Zero,
                         IntPtr.Zero,
                         false,
                         0,
                         IntPtr.Zero,
                         exePath,
                         ref si, 
                         out pi);
        }

        /// <summary>
        /// IsRunning becomes false as soon as StopAsync sets it, so the wait loop ends almost at
        /// once. It does not wait for the polling thread to finish its current pass.
        /// </summary>
        public void Stop()
        {
#			region spinlock thread not running
			StopAsync();

            while(IsRunning)
            {
                Console.Write("!");
                Thread.Sleep(100);
            }
#			endregion spinlock thread not running
        }

        public void StopAsync()
        {
            isRunning.Value = false;
        }
		static TaskQueue.Common.Utils.SafeBoolean isRunning;
		
		/// <summary>
		/// Checks and sets the flag under the instance lock, so two concurrent callers cannot both
		/// get true.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
        bool SetRunningAtomic()
        {
            if (IsRunning)
            {
                return false;
            }
            isRunning.Value = true;
            return true;
        }

		static TaskQueue.Common.Utils.SafeInteger yieldTime;
		
		static readonly object syncRoot;

        public static Process Server
        {
            get { return server; }
        }

        /// <summary>
        /// Launches through the shell with the server folder as the working directory, and keeps
        /// the Process so that KillServer can end it.
        /// </summary>
        static void ProcessStart(string exePath, string exeTarget)
        {
            server = Process.Start(new ProcessStartInfo
            {
                FileName = exeTarget,
                WorkingDirectory = exePath,
                UseShellExecute = true
            });
        }


        /// <summary>
        /// A process matches if its name contains prefix, ignoring case, and does not contain
        /// "vshost". The current process is skipped. Any exception during the scan gives false.
        /// </summary>
        public static bool IsApplicationInstanceRunning(string prefix)
        {
            try
            {
                Process currentProcess  = Process.GetCurrentProcess();
                Process[] processes = Process.GetProcesses();
                foreach (Process p in processes)
                {
                    if (currentProcess.Id != p.Id)
                    {
                        if (-1 != p.ProcessName.IndexOf(prefix, StringComparison.CurrentCultureIgnoreCase)
                            && -1 == p.ProcessName.IndexOf("vshost", StringComparison.CurrentCultureIgnoreCase) )
                        {
                            return true;
                        }
                    }   
                }
            }
            catch
            {
            }
            return false;
        }

        public static bool IsApplicationRunning
        {
            get
            {
                // True only when another process matches, because the current process is excluded.
                return IsApplicationInstanceRunning("TaskQueuePanel");
            }
        }

        static string ParseOutputPathAttribute(XmlNode node)
        {
            return node.Attributes["OutputPath"].Value;
        }

        /// <summary>
        /// The element name must match the reply exactly as written. An empty reply, or one without
        /// that element or attribute, makes parsing throw and gives an empty string.
        /// </summary>
        public string GetTaskOutputPath(Guid taskId)
        {
            string outputPath = string.Empty;
            TaskQueueImport.Data.Task id = new TaskQueueImport.Data.Task();
            id.Uid = taskId;
            try
            {
                XmlDocument doc = new XmlDocument();
                string xmlOutputpath = TaskQueueMonitor.GetTaskOutputPath(id);
                xmlOutputpath = xmlOutputpath.Replace("\"trophy\"", "\"\"");
                doc.LoadXml(xmlOutputpath);

                XmlNode node = doc.SelectSingleNode("//TaskOuptutPath");
                outputPath = ParseOutputPathAttribute(node);
            }
            catch
            {
                outputPath = string.Empty;
            }
           return outputPath; 
        }

        /// <summary>
        /// The reply text is discarded, so the caller gets no result.
        /// </summary>
        public void TaskResume(Guid taskId)
        {
            TaskQueueImport.Data.Task id = new TaskQueueImport.Data.Task();
            id.Uid = taskId;
            try
            {
                TaskQueueMonitor.TaskResume(id);
            }
            catch
            {
            }
        }
        
        public void TaskRemove(Guid taskId)
        {
            TaskQueueImport.Data.Task id = new TaskQueueImport.Data.Task();
            id.Uid = taskId;
            try
            {
                TaskQueueMonitor.TaskRemove(id);
            }
            catch
            {
            }
        }

        /// <summary>
        /// WinForms raises these events only when the control's AllowDrop is true.
        /// </summary>
        public void RegisterDragDrop(Control target)
        {
            target.DragEnter += OnDragEnter;
            target.DragDrop  += OnDragDrop;
        }

        /// <summary>
        /// Copy is offered when at least one dropped path is an existing folder. A drop made only
        /// of files is refused.
        /// </summary>
        void OnDragEnter(object sender, DragEventArgs e)
        {
            bool result = false;
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                foreach (string file in files)
                {
                    DirectoryInfo directory = new DirectoryInfo(file);
                    result |= directory.Exists;
                }
                e.Effect = result ? DragDropEffects.Copy : DragDropEffects.None;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Every dropped path is passed on as a DirectoryInfo, even paths that are not folders.
        /// </summary>
        void OnDragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                foreach (string path in files)
                {
                    TaskQueueAPI.AddReconstruction(new DirectoryInfo(path));
                }
            }
        }

        #region IDisposable members

        public void Dispose()
        {
        }

        #endregion IDisposable members

        /// <summary>
        /// The lock serializes the loop's refresh with the extra threads started by
        /// RefreshTaskInfosAsync. When no server process is found, the pass is skipped. Exceptions
        /// are swallowed so that one bad pass does not stop the loop.
        /// </summary>
        public void RefreshTaskInfos()
        {
            lock (refreshTaskInfosLocker)
            {
                if (!IsServerInstanceRunning)
                {
                    return;
                }
                
                try
                {
                    TaskInfos result = new TaskInfos();
                    TaskQueueStatus status = Monitor.TaskQueueStatus.Active;
                    GetTaskInfos(ref result, ref status);
                    // Subscribers run on this thread while it holds the refresh lock, so a handler
                    // that waits delays the next refresh.
                    FireNewTaskInfo(status, result);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// There is no try block, so an empty reply or malformed XML throws to the caller. So does
        /// a missing Dependencies element or a TaskId that is not a Guid. The "//ParentId" query
        /// starts at the document root, so it finds ParentId elements anywhere in the reply, not
        /// only under Dependencies.
        /// </summary>
        public List<Guid> GetTaskDependency(Guid id)
        {
            List<Guid> dependencies = new List<Guid>();
            
            TaskQueueImport.Data.Task task = new TaskQueueImport.Data.Task();
            task.Uid = id;
            string xmlDependencies = TaskQueueMonitor.GetTaskDependencies(task);
            xmlDependencies = xmlDependencies.Replace("\"trophy\"", "\"\"");

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xmlDependencies);

            XmlNode node = doc.SelectSingleNode("//Dependencies");

            XmlNodeList lst = node.SelectNodes("//ParentId");
            foreach (XmlNode n in lst)
            {
                string d = ParseDependenciesAttribute(n);
                if( !string.IsNullOrEmpty(d) ) dependencies.Add(new Guid(d));
            }

            return dependencies;
        }

        /// <summary>
        /// Direct dependencies come first, followed by each one's own dependencies found
        /// depth-first. Nothing removes repeats, so a task reached by two paths appears twice.
        /// </summary>
        List<Guid> GetTaskDependencyRecursive(Guid id)
        {
            List<Guid> dependencies = GetTaskDependency(id);
            List<Guid> subDependencies = new List<Guid>();
            foreach (var guid in dependencies)
            {
                subDependencies.AddRange(GetTaskDependencyRecursive(guid));
            }

            dependencies.AddRange(subDependencies);
            return dependencies;
        }

        void GetTaskInfos(ref TaskInfos TaskInfosAll, ref TaskQueueStatus status)
        {
            // When the status is Off, no pending-task query is sent and the list stays empty.
            status = this.TaskQueueStatus;
            if (TaskQueueStatus.Off != status)
            {
				
                var tasks = ParseTaskList(TaskQueueMonitor.PendingTasks);
                foreach (TaskQueueImport.Data.Task t in tasks)
                {
                    TaskInfo info = GetTaskInfo(t);
                    double progress = 0d;
					switch(info.TaskStatus)
					{
					    case TaskStatus.Working:
                            try
                            {
                                XmlDocument docProgress = new XmlDocument();
                                string xmlProgress = TaskQueueMonitor.GetTaskProgress(t);
								// Very patchy!! bad XML doc cause a XML exception.
                                xmlProgress = xmlProgress.Replace("\"trophy\"", "\"\"");
                                docProgress.LoadXml(xmlProgress);

                                XmlNode nodeProgress = docProgress.SelectSingleNode("//TaskProgress");
                                progress = ParseProgressAttribute(nodeProgress);
                                // Progress for a working task is capped at 0.99, so a reply of 1.0
                                // shows 0.99 and only Done tasks show 1.0. Any failure in the
                                // query or parse gives 0.
                                progress = Math.Min(progress, 0.99);
                            }
                            catch 
                            {
                                progress = 0d;
                            }
                            break;
						case TaskStatus.Done:
                            progress = 1.0d;
							break;
						default:
                            progress = 0d;
							break;
					}

                    info.Progress = progress;
                    TaskInfosAll.Infos.Add(info);
                }
            }
        }
    }
}
