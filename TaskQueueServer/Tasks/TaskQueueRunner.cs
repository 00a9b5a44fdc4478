/*
 * Runs one background loop that takes the next waiting or canceled plugin task from the shared
 * task schema, builds its plugin through the task factory, runs it, and writes the final status
 * and error code back to the schema. Schema events and the midnight timer reach the loop only
 * through WakeUp, which sets a manual-reset event. The loop clears that event before each query
 * and waits on it afterwards. Stop clears the running flag and raises the cancel flag, which
 * progress callbacks pass on to the plugin, then blocks until the loop signals its end. When a
 * macro task is marked done, its parent tasks' outputs are moved into a private folder or deleted,
 * depending on a machine setting. When the queue is idle and autokill has been requested by the
 * timer or by a resource check, the process exits.
 */
using System;
using System.IO;
using System.Timers;
using System.Diagnostics;
using System.Threading;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

using TaskQueue.Common.Utils;
using TaskQueue.Core;
using TaskQueue.Plugin;
using TaskQueue.Plugin.Marshaling;
using TaskQueue.Database;
using TaskQueue.Network;
using TaskQueue.Config;
using MessageId = TaskQueue.Core.MessageId;
using TaskQueue.Requests;
using TaskQueue.Services;
using TaskQueue.Threads;
using TaskQueue.Interface.Plugins;


using TaskQueueDatabase;
using System.Xml.Serialization;


namespace TaskQueue.Tasks
{
	public class TaskQueueRunner : IRunnable, ICancelable
	{
        /// <summary>
        /// Set by the midnight timer or by CheckResources; it is read only in the loop's no-task
        /// branch, so the exit it triggers never happens while a task is being processed.
        /// </summary>
        bool bAutoKill = false;

        /// <summary>
        /// One-shot timer (AutoReset is false) that is armed in the constructor and runs only when
        /// the server configuration enables autokill.
        /// </summary>
        System.Timers.Timer timerReboot = new System.Timers.Timer();

       // Used to ask for the end
        readonly EventWaitHandle runOver = new AutoResetEvent(true);
        /// <summary>
        /// Manual-reset, so a Set from WakeUp stays visible until the loop's own Reset; several
        /// wakeups before the loop waits collapse into a single extra pass.
        /// </summary>
        readonly EventWaitHandle jobToDo = new ManualResetEvent(false);
        /// <summary>
        /// Thread-safe flags, because they are written and read by the loop thread, by Stop's
        /// caller, by schema event handlers and by plugin progress callbacks.
        /// </summary>
        readonly SafeBoolean isRunning = new SafeBoolean(false);
        readonly SafeBoolean isCanceling = new SafeBoolean(false);
        /// <summary>
        /// Holds the last progress reported by the plugin as a whole percentage, so OnTaskProgress
        /// can skip callbacks that do not change it.
        /// </summary>
        readonly SafeDouble progress = new SafeDouble(0.0);


		/// <summary>
		/// Constructed
		/// </summary>

        public TaskQueueRunner()
            : base()
        {
            // Subscribing in the constructor means new or modified tasks can wake the loop even
            // before Run starts; the first Reset inside the loop clears any such early wakeup, and
            // the query that follows still finds the task.
            TaskQueueStorage.TaskQueueSchema.TaskCreated +=
                new TaskCreatedEvent(OnTaskCreated);

            TaskQueueStorage.TaskQueueSchema.TaskModified +=
                new TaskModifiedEvent(OnTaskModified);

            timerReboot.Elapsed += new ElapsedEventHandler(OnRebootTimer);
            // Minutes left until midnight, converted to milliseconds, with the seconds ignored.
            // For example, at 22:30 this gives (1440 - 1350) * 60 * 1000 = 5,400,000 ms, and if
            // started at 22:30:40 the timer fires at about 00:00:40.
            timerReboot.Interval = (1440 - (DateTime.Now.Hour * 60 + DateTime.Now.Minute)) * 60 * 1000; // time until tomorrow midnight
            timerReboot.AutoReset = false;
            timerReboot.Enabled = Server.ServerConf.ActivateAutoKill;
            if (timerReboot.Enabled)
            {
                TraceLog.WriteInformation((int)MessageId.TaskQueueRunnerStart, (int)Verbose.V2, "TaskQueueRunner", string.Format("Timer program for autokill in {0} ms", timerReboot.Interval));
            }

        }

        /// <summary>
        /// Only records the autokill request and wakes the loop; the exit itself happens later on
        /// the loop thread, once a pass finds no task to process.
        /// </summary>
        public void OnRebootTimer(Object source, ElapsedEventArgs e)
        {
            TraceLog.WriteInformation((int)MessageId.TaskQueueCoreRessource, (int)Verbose.V1, "OnRebootTimer", "Wake up for autokill");

            timerReboot.Enabled = false;
            bAutoKill = true;
            this.WakeUp();
        }

        /// <summary>
        /// Seraches throught TaskQueueSchema the next Task to work on
        /// </summary>
        /// <returns>Guid of the task to process</returns>
		private Guid GetNextTaskToProcess()
		{
			Guid taskGuid = Guid.Empty;

			// The two counts and the task selection all run under the monitor's SyncRoot lock, so
			// they are taken together with respect to any other code that locks the same object.
			lock( TaskQueueMonitor.SyncRoot )
			{
				// The macro count is only written to the trace; the selection below considers
				// plugin-type tasks alone.
				int nb = TaskQueueStorage.TaskQueueSchema.CountPendingTasks(TaskQueueDatabase.tasktypeenum.Macro,TaskQueueDatabase.taskstatusenum.Waiting|TaskQueueDatabase.taskstatusenum.Canceled);
				int nbPlugin = TaskQueueStorage.TaskQueueSchema.CountPendingTasks(TaskQueueDatabase.tasktypeenum.Plugin,TaskQueueDatabase.taskstatusenum.Waiting|TaskQueueDatabase.taskstatusenum.Canceled);

                TraceLog.WriteInformation((int)MessageId.TaskProcessing, (int)Verbose.V1, "TaskQueueRunner: Run", string.Format("{0} waiting/canceled macro task(s), {1} waiting/canceled plugin task(s)",nb, nbPlugin));

				// The status mask lets both Waiting and Canceled tasks be chosen; Run treats a
				// Guid.Empty result as an empty queue.
				taskGuid = TaskQueueStorage.TaskQueueSchema.FindNextTask(TaskQueueDatabase.tasktypeenum.Plugin,TaskQueueDatabase.taskstatusenum.Waiting|TaskQueueDatabase.taskstatusenum.Canceled);
			}

			return taskGuid;
		}

       /// <summary>
       /// Creates a plugin from a task and sends it to processing
       /// </summary>
       /// <param name="taskGuid"></param>
       /// <returns></returns>
        private Boolean ProcessTask(Guid taskGuid)
        {
            // An empty guid, or a task that cannot be found below, returns false before any status
            // is written to the schema.
            if (Guid.Empty == taskGuid)
            {
                return false;
            }

            // The cancel flag and the stored percentage are reset for each task, so only a cancel
            // raised during this task stops it, and any nonzero percentage counts as a change.
            Cancel = false;
            progress.Value = 0;

            TraceLog.WriteInformation((int)MessageId.TaskProcessing, (int)Verbose.V1, "TaskQueueRunner: ProcessTask", string.Format("********** Start Processing task {0} **********", taskGuid));
            TaskQueueMonitor.CurrentProgress = 0.0;
            
            bool bIsCanceled = false;
            // The status starts as Working with code 0; every path below replaces it with Done,
            // Canceled or Error before the finally block stores it.
            taskstatusenum taskstatus = taskstatusenum.Working;
            Int32 taskerrorcode = 0;
            pluginparamtype pluginpara = null;
            ITask task = null;

            tabletypeTaskTableTask taskData = TaskQueueStorage.TaskQueueSchema.FindTask(taskGuid);
            if (null == taskData)
            {
                TraceLog.WriteError((int)MessageId.TaskProcessing, (int)Verbose.V1, "TaskQueueRunner: ProcessTask", string.Format("Failed to retrieve task {0} from TaskQueueSchema", taskGuid.ToString()));
                return false;
            }

            try
            {

                string param = String.Empty;

                // A task with two or more attempts is not run. Its TaskException carries code
                // 10311, which is above 1000, so the handler below turns it into 999 plus the type
                // offset, for example 999 for a Reconstruction task.
                if (taskData.NbAttempts >= 2)
                {
                    throw new TaskException("Max attempts reached", (int)MessageId.TaskMaxAttemptsReached);
                }

                // Marks the task Working with code 0 before the plugin is built, so the schema
                // shows it in progress for the whole run.
                TaskQueueStorage.TaskQueueSchema.ChangeTaskStatus(taskGuid,taskstatus,taskerrorcode);

                pluginpara = TaskQueueStorage.TaskQueueSchema.FindTaskParams(taskData);
                if (null == pluginpara)
                {
                    taskstatus = taskstatusenum.Error;
                    taskerrorcode = (int)MessageId.TaskProcessingParam;
                    TraceLog.WriteError((int)MessageId.TaskProcessingParam, (int)Verbose.V1, "TaskQueueRunner: ProcessTask", "Failed to get task param");
                }
                else
                {

                    // Affect guid for Tasks that need to know their UId (i.e. Volumizer) 
                    if (tasktypeenum.Reconstruction == taskData.Type)
                    {
                        pluginpara.Reconstruction.Volumizer.Init.Uid = taskData.Uid;
                    }

                    TaskQueueDatabase.ParamXml.Schema = TaskQueueStorage.TaskQueueSchema;
                    param = TaskQueueDatabase.ParamXml.ToXmlArgs(pluginpara);
                }
                if (null == param)
                {
                    taskstatus = taskstatusenum.Error;
                    taskerrorcode = (int)MessageId.TaskProcessingParam;
                    TraceLog.WriteError((int)MessageId.TaskProcessingParam, (int)Verbose.V1, "TaskQueueRunner: ProcessTask", "Failed to serialize task param");
                }
                else
                {
                    // The factory chooses the plugin by task type; a null result is recorded as a
                    // plugin creation error with code TaskProcessingPlugin (10305).
                    task = TaskQueue.Tasks.TaskFactory.CreateTaskByType(taskData.Type, param, pluginpara);
                    if (null != task)
                    {
                        TraceLog.WriteInformation((int)MessageId.TaskProcessingPlugin, (int)Verbose.V1, "TaskQueueRunner: ProcessTask", string.Format("Task Plugin created successfully ({0})", taskData.Type.ToString()));
                        // Progress events are routed through MarshalProgress to OnTaskProgress,
                        // which is also the channel through which a cancel request reaches the
                        // plugin.
                        task.Progress += MarshalProgress.Create(OnTaskProgress);
                        // Process blocks this loop until the plugin returns or throws. Returning
                        // normally means Done; a cancel or a failure has to surface as one of the
                        // exceptions caught below.
                        task.Process();
                        taskerrorcode = 0;
                        taskstatus = taskstatusenum.Done;
                    }
                    else
                    {
                        taskstatus = taskstatusenum.Error;
                        taskerrorcode = (int)MessageId.TaskProcessingPlugin;
                        TraceLog.WriteError((int)MessageId.TaskProcessingPlugin, (int)Verbose.V1, "TaskQueueRunner: ProcessTask", string.Format("Failed to create task plugin (type={0})",taskData.Type.ToString()));
                    }

                }
            }
            catch (CancelTaskException ex)
            {
                TraceLog.WriteInformation((int)MessageId.TaskCanceled, (int)Verbose.V1, "TaskQueueRunner: ProcessTask", string.Format("Received cancel exception from Plugin: Guid:{0} Type:{1}",taskGuid.ToString(),taskData.Type.ToString()));
                // bIsCanceled records that the plugin itself acknowledged the cancel, which the
                // finally block checks before it decides on the final status.
                bIsCanceled = true;
                taskerrorcode = ex.ErrorCode;
                taskstatus = taskstatusenum.Canceled;
            }
            catch (TaskException ex)
            {
                TraceLog.WriteWarning((int)MessageId.TaskProcessing, (int)Verbose.V1, "TaskQueueRunner: ProcessTask", string.Format("Received error exception from plugin: Guid:{0} Type:{1}",taskGuid.ToString(),taskData.Type.ToString()));

                //recode all the error codes to 1xxx are error put from Plugins
                if (ex.ErrorCode < 0)
                {
                    if (ex.ErrorCode > -900) ex.ErrorCode += 1000;
                    else ex.ErrorCode = 999;
                }
                if (ex.ErrorCode > 1000) ex.ErrorCode = 999;
                taskerrorcode = ex.ErrorCode + GetOffsetErrorCode(taskData.Type);
                taskstatus =taskstatusenum.Error;

            }
            catch (Exception ex)
            {
                // Any other exception is stored as code TaskProcessingFatalError (10306), whatever
                // the task type.
                TraceLog.WriteCritical((int)MessageId.TaskProcessingFatalError, (int)Verbose.V1, "TaskQueueRunner: ProcessTask", string.Format("Catch unexpected exception: {0}, {1}", taskGuid.ToString(),ex.Message));
                taskstatus = taskstatusenum.Error;
                taskerrorcode = (int)MessageId.TaskProcessingFatalError;
            }
            finally
            {
                // The cancel flag is read before the plugin is destroyed. If a cancel was
                // requested, the plugin did not throw CancelTaskException and the task is not
                // Done, the status becomes Error, and the error code chosen earlier is kept.
                bool bStoppingTask = Cancel;
                TaskFactory.DestroyTask(ref task);

                if ((bStoppingTask == true)
                    && (bIsCanceled == false)
                    && (taskstatus != taskstatusenum.Done))
                {
                    TraceLog.WriteError(-(int)MessageId.TaskCanceled, (int)Verbose.V1, "TaskQueueRunner: ProcessTask", "Cancel has been asked but the plugin exit status is not Cancel");
                    taskstatus = taskstatusenum.Error;
                }
                TraceLog.WriteInformation((int)MessageId.TaskProcessing, (int)Verbose.V2, "TaskQueueRunner: ProcessTask", string.Format("********** Task processing terminated {0} ({1}) status={2} ********** ", taskGuid.ToString(),taskData.Type.ToString(),taskstatus.ToString()));

                // This write runs on every path that got past the task lookup, replacing the
                // Working status with the final status and code, including for tasks refused for
                // too many attempts.
                TaskQueueStorage.TaskQueueSchema.ChangeTaskStatus(taskGuid, taskstatus, taskerrorcode);
            }

            // if the result is a true completion, task result may be kept
            return taskstatusenum.Done == taskstatus;
        }


        /// <summary>
        /// Offset added to a folded plugin error code so that each task type gets its own band;
        /// types not listed, such as Plugin, get 6000. For example, code 995 from a Publication
        /// task is stored as 4995.
        /// </summary>
        private int  GetOffsetErrorCode(tasktypeenum type)
        {
            switch(type)
            {
            case TaskQueueDatabase.tasktypeenum.Reconstruction :	// '1000' error codes are associated to these tasks	  
                return 0;

            case TaskQueueDatabase.tasktypeenum.Segmentation :	// '3000' error codes are associated to these tasks
                return 2000;
            
            case TaskQueueDatabase.tasktypeenum.Publication:	// '5000' error codes are associated to these tasks  
                return 4000;

            case TaskQueueDatabase.tasktypeenum.Macro:		// '6000' error codes are associated to these tasks
                return 5000;

            default : 
                return 6000;
            }
        }

        /// <summary>
        /// Removes input projetions from a task if server is configured to do so
        /// </summary>
        /// <param name="task"></param>
        private void RemoveInputProjections(tabletypeTaskTableTask task)
        {
            // When the machine setting asks to keep projections, this returns early and nothing is
            // deleted.
            if (KeepProjectionFiles)
                return;

            pluginparamtype taskparam = TaskQueueStorage.TaskQueueSchema.FindTaskParams(task);
            TraceLog.WriteInformation((int)MessageId.TaskProjectionRemoved, (int)Verbose.V2, "TaskQueueRunner", string.Format("Removing input projections: task {0}",task.Uid));

            // Only reconstruction parameters carry a source directory, so any other parameter
            // kind, or a task without parameters, is left alone.
            if (taskparam != null && taskparam.IsReconstruction)
            {
                RemoveDirectory(taskparam.Reconstruction.Volumizer.Init.SourceDirectory.Path);
            }
         }

        private void RemoveIntermediateOutputs(Guid taskguid) 
        {       
            // Only Macro tasks are cleaned up; a missing task or any other type returns without
            // changing anything.
            tabletypeTaskTableTask task = TaskQueueStorage.TaskQueueSchema.FindTask(taskguid);
            if (null == task) return;

            if (tasktypeenum.Macro != task.Type) return;

            TraceLog.WriteInformation((int)MessageId.TaskProjectionRemoved, (int)Verbose.V2, "TaskQueueRunner", string.Format("RemoveInput of {0}. Type {1}", task.Uid, task.Type.ToString()));

            tabletypeDependencyTableDependency dependency = TaskQueueStorage.TaskQueueSchema.FindTaskDependency(task);

            tabletypeTaskTableTask parentTask;
            // The walk covers only the macro's direct parents as listed in its dependency entry.
            foreach (taskcollectionParent  x in dependency.Parents.Parent)
            {
                parentTask = TaskQueueStorage.TaskQueueSchema.FindTask(x.Uid);

                // Reconstruction parents lose their input projections (unless these are kept) and
                // their output; Publication parents are left untouched; every other type loses its
                // output.
                switch(parentTask.Type)
                {
                    case TaskQueueDatabase.tasktypeenum.Reconstruction :
                        this.RemoveInputProjections(parentTask);
                        this.RemoveOutputOfTask(parentTask);
                        break;

                    case TaskQueueDatabase.tasktypeenum.Publication :
                        break;

                    default :
                        this.RemoveOutputOfTask(parentTask);
                        break;
                }
 
            }
        }

        /// <summary>
        /// Moves intermediate outputs of an output into a Private directory in the Keep diectory
        /// </summary>
        /// <param name="taskguid"></param>
        private void SaveIntermediateOutputs(Guid taskguid) 
        {       
            tabletypeTaskTableTask task = TaskQueueStorage.TaskQueueSchema.FindTask(taskguid);
            if (null == task || tasktypeenum.Macro != task.Type) return;

            tabletypeInfoTableInfo taskinfo = TaskQueueStorage.TaskQueueSchema.FindTaskInfoByDependencies(task);
            // Example of the folder prefix: family name F and given name G give "F_G"; with no
            // patient information it stays "unknown"; with only a given name G it becomes
            // "unknown_G".
            string outputprefix = "unknown";
            if (taskinfo != null && taskinfo.Information != null && taskinfo.Information.Patient != null)
            {
                if (taskinfo.Information.Patient.Name.Family !=null && string.Empty!=taskinfo.Information.Patient.Name.Family)
                {
                    outputprefix = taskinfo.Information.Patient.Name.Family;
                }
                if (taskinfo.Information.Patient.Name.Given !=null && string.Empty!=taskinfo.Information.Patient.Name.Given)
                {
                    outputprefix += "_" + taskinfo.Information.Patient.Name.Given;
                }
            }

            // The folder name ends with the macro's Uid, so each macro gets its own folder under
            // the keep-private path, for example "F_G_<Uid>".
            string privateDir = System.IO.Path.Combine(TaskQueuePath.KeepPrivateTaskPath, outputprefix + "_" + task.Uid);
            // CreateDirectory also succeeds when the folder already exists.
            System.IO.Directory.CreateDirectory(privateDir);
    

            tabletypeDependencyTableDependency dependency = TaskQueueStorage.TaskQueueSchema.FindTaskDependency(task);

            tabletypeTaskTableTask parentTask;
            foreach (taskcollectionParent  x in dependency.Parents.Parent)
            {
                parentTask = TaskQueueStorage.TaskQueueSchema.FindTask(x.Uid);
               
                // Same split by parent type as RemoveIntermediateOutputs, except that outputs are
                // moved rather than deleted; reconstruction input projections are still removed.
                switch(parentTask.Type)
                {
                    case TaskQueueDatabase.tasktypeenum.Reconstruction :
                        this.RemoveInputProjections(parentTask);
                        this.MoveTaskOutput(parentTask,privateDir);
                        break;

                    case TaskQueueDatabase.tasktypeenum.Publication :
                        break;

                    default :
                        this.MoveTaskOutput(parentTask,privateDir);
                        break;
                }

            }
        }

        private void MoveTaskOutput(tabletypeTaskTableTask task, string targetDir)
        {
            TraceLog.WriteInformation((int)MessageId.TaskRemoveMovePrivateTask, (int)Verbose.V2, "TaskQueueRunner", string.Format("Moving ouput data of {0}. Type {1}", task.Uid, task.Type.ToString()));

            pluginparamtype pluginpara = TaskQueueStorage.TaskQueueSchema.FindTaskParams(task);
            if (pluginpara != null)
            {
                try
                {
                    // Each parent's output gets its own subfolder named from its type and Uid, for
                    // example "<privateDir>/Segmentation_<Uid>".
                    string parentOutputDir = System.IO.Path.Combine(targetDir, task.Type.ToString() + "_" + task.Uid);
                    TraceLog.WriteInformation((int)MessageId.TaskRemoveMovePrivateTask, (int)Verbose.V2, "TaskQueueRunner", string.Format("Move {0} into {1}", pluginpara.Output.FullName, parentOutputDir));
                    // Directory.Move relocates the whole output folder. Any failure, such as an
                    // existing target folder, is logged at V0 and not rethrown, so the remaining
                    // parents are still processed.
                    System.IO.Directory.Move(pluginpara.Output.FullName, parentOutputDir);
                }
                catch (System.Exception ex)
                {
                    TraceLog.WriteError((int)MessageId.TaskRemoveMovePrivateTask, (int)Verbose.V0, "TaskQueueRunner - Unknown Error", ex.Message);
                }
            }
        }

        /// <summary>
        /// Remove all the ouput generated by a task
        /// </summary>
        /// <param name="task"></param>
        private void RemoveOutputOfTask(tabletypeTaskTableTask task)
        {
            TraceLog.WriteInformation((int)MessageId.TaskRemoveMovePrivateTask, (int)Verbose.V2, "TaskQueueRunner", string.Format("Removing ouput data of {0}. Type {1}", task.Uid, task.Type.ToString()));

             pluginparamtype pluginpara = TaskQueueStorage.TaskQueueSchema.FindTaskParams(task);
            if (pluginpara != null)
            {
                // The path comes from the parameters' Output entry, so nothing is removed when the
                // task has no parameters in the schema.
                RemoveDirectory(pluginpara.Output.FullName);
            }
        }

        /// <summary>
        /// Remvoes a directory
        /// </summary>
        /// <param name="sourcePath"></param>

        private void RemoveDirectory(string sourcePath)
        {
            try
            {
                // Handles a single file or a whole directory tree, deleted recursively. I/O errors
                // are logged as errors and any other exception as critical; neither reaches the
                // caller.
                if (File.Exists(sourcePath))
                {
                    File.Delete(sourcePath);
                }
                else if (Directory.Exists(sourcePath))
                {
                    Directory.Delete(sourcePath,true);
                }

                TraceLog.WriteInformation((int)MessageId.TaskProjectionRemoved, (int)Verbose.V1, "RemoveDirectory", string.Format("{0} has been removed)",sourcePath));

            }
            catch (System.IO.IOException ex)
            {   
                TraceLog.WriteError((int)MessageId.TaskProjectionRemoved, (int)Verbose.V1, "TaskQueueRunner - Error", ex.Message);
            }
            catch (System.Exception ex)
            {
                TraceLog.WriteCritical((int)MessageId.TaskProjectionRemoved, (int)Verbose.V0, "TaskQueueRunner - Unknown Error", ex.Message);
            }
        }

        private void OnTaskProgress(IProgress sender , ProgressEventArgs args)
        {
            double p = args.Progress;
            // Progress is truncated to a whole percentage. For example, p = 0.347 gives 34, and a
            // later 0.341 also gives 34, so the monitor and the console are not updated again.
            int taskProgress = (int)( p * 100 );
            if (taskProgress != progress.Value)
            {
                TaskQueueMonitor.CurrentProgress = p;

                progress.Value = taskProgress;
                Console.Write("°");
            }
            // The runner's cancel flag is copied onto the plugin at every callback, whether or not
            // the percentage changed.
            sender.Cancel = this.Cancel;
        }

		/// <summary>
		/// Méthode réveil du processus de traitement des tâches
		/// </summary>
        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        public void WakeUp()
        {
            // Synchronized locks on this instance for the call. Setting an already-set
            // manual-reset event has no further effect, so repeated wakeups are harmless.
            jobToDo.Set();
        }

		/// <summary>
		/// This Thread process tasks in the background based on requests 
		/// stored in the TaskQueueSchema.Task table
		/// </summary>
		public void Run()
		{
            // A second call while the loop is running logs a warning and returns at once.
            if( IsRunning )
            {
                TraceLog.WriteWarning((int)MessageId.TaskQueueRunnerStart, (int)Verbose.V2, "TaskQueueRunner", "TaskQueueRunner already running");
                return;
            }

            IsRunning = true;

            Console.WriteLine("TaskQueueRunner Started");
            TraceLog.WriteInformation((int)MessageId.TaskQueueRunnerStart, (int)Verbose.V2, "TaskQueueRunner", "TaskQueueRunner started");

			// Sit for a while then process new task or wait for queue event
            ThreadHandler.Yield(1500);

            try
            {
                while (IsRunning)
                {
                    // The reset comes before the schema query, so a wakeup raised after this point
                    // is kept and makes the wait at the end of the pass return immediately.
                    jobToDo.Reset();

                    Guid taskguid = this.GetNextTaskToProcess();
                    if (Guid.Empty == taskguid)
                    {
                        TraceLog.WriteInformation((int)MessageId.TaskProcessing, (int)Verbose.V1, "TaskQueueRunner: Run", "No task to process");
                        // Resource limits are checked only while idle. If they are exceeded,
                        // autokill is set and acted on in this same pass.
                        this.CheckResources();

                        // autokill
                        if (bAutoKill)
                        {
                            ThreadHandler.Yield(8000); // wait for other threads to process  service->Stop() or suspend()
                            TraceLog.WriteInformation((int)MessageId.TaskQueueCoreRessource, (int)Verbose.V1, "AutoKill", "AutoKill now");
                            // The process exit code is MessageId.TaskQueueCoreId, 10000.
                            System.Environment.Exit((int) MessageId.TaskQueueCoreId);
                        }
                    }
                    else
                    {
                        // The boolean result is not used here, because the final status is already
                        // stored in the schema.
                        this.ProcessTask(taskguid);

                        // There could be other tasks to process or waiting tasks to recanclel
                        // so wake up.
                        WakeUp();
                    }

                    // Blocks until WakeUp sets the event, whether from a schema event, the timer,
                    // Stop or the self-wake after a task.
                    jobToDo.WaitOne();

                }

            }
            catch (Exception ex)
            {
                // The loop is over, so a later Stop does not wait for it.
                IsRunning = false;
                TraceLog.WriteCritical((int)MessageId.TaskQueueCoreFatalError, (int)Verbose.V1, "TaskQueueRunner: Unexpected exception", ex.Message);
            }
            finally
            {
                // Set however the loop ends, so Stop never waits for a loop that is gone.
                runOver.Set();
            }
		}

        /// <summary>
        /// checks is there is a ressource leak
        /// </summary>
        static bool CheckResourcesLeft(int maxhandle, long maxFingerPrint)
        {
            bool result = true;

            GC.Collect(3); 
            // The Process object is disposed after sampling. The handle count and the working set
            // are tested independently, and each one that exceeds its limit is logged and makes
            // the result false.
            using (Process p = Process.GetCurrentProcess())
            {
                if (p.HandleCount > maxhandle)
                {
                    TraceLog.WriteError((int)MessageId.TaskQueueCoreRessource, (int)Verbose.V1, "Check allocated ressource",
                        string.Format("Too many Handles {0}>max({1})", p.HandleCount.ToString(), maxhandle.ToString()));
                    result = false;
                }
                if (p.WorkingSet64 > maxFingerPrint)
                {
                    TraceLog.WriteError((int)MessageId.TaskQueueCoreRessource, (int)Verbose.V1, "Check allocated ressource",
                        string.Format("Memory figerprint too heavy {0}>max({1})", p.WorkingSet64.ToString(), maxFingerPrint.ToString()));

                    result = false;
                }
            }

            return result;
        }

        private void CheckResources()
        {
            // The arguments are the handle-count limit and the working-set limit in bytes;
            // exceeding either one requests autokill.
            if (!CheckResourcesLeft(15728640, 314572800))
            {
                bAutoKill = true;
                TraceLog.WriteInformation((int)MessageId.TaskQueueCoreRessource, (int)Verbose.V1, "Check allocated ressource", "AutoKill has been asked");
            }
        }

		/// <summary>
		/// End thread
		/// </summary>
		public void Stop()
		{
            // Order matters: arm runOver before the flag is cleared, so a loop that ends at once
            // still signals it; then ask the plugin to cancel, wake the loop and wait for its end.
            runOver.Reset();
            IsRunning = false;
            CancelTask();
            this.WakeUp();
            runOver.WaitOne();

            Console.WriteLine("TaskQueueRunner Exited");
            TraceLog.WriteVerbose((int)MessageId.TaskQueueRunnerStop, (int)Verbose.V2, "TaskQueueRunner", "TaskQueueRunner Stopped");
		}

		private void CancelTask()
		{
            TraceLog.WriteInformation((int)MessageId.TaskCanceled, (int)Verbose.V1, "TaskQueueRunner: CancelTask", "Ask to cancel current work");
			// Cancel on going task (see a better way : currently next progress event)
			Cancel = true;
        }
        /// <summary>
        /// Backed by a thread-safe flag, so a Stop on another thread is seen by the loop's while
        /// condition.
        /// </summary>
        public bool IsRunning
        {
            get { return isRunning.Value; }
            set { isRunning.Value = value; }
        }
        public static bool KeepProjectionFiles
        {
            get
            {
                bool bRetVal = false;
                try
                {
                    // Read again from the local-machine registry on every access. A missing key, a
                    // missing value, text that is not an integer, or any exception gives false;
                    // any nonzero integer gives true.
                    RegistryKey rkSubKey = Registry.LocalMachine.OpenSubKey("Software\\Classes\\Trophy\\Pano", false);
                    if (rkSubKey != null)
                    {
                        string result = (string)rkSubKey.GetValue("KeepProjections");
                        if (result == null) result = "0";
                        rkSubKey.Close();

                        int nVal = 0;

                        if (int.TryParse(result, out nVal))
                        {
                            bRetVal = 0 != nVal;
                        }
                    }
                }
                catch
                {
                    bRetVal = false;
                }
                return bRetVal ;
            }
        }
        public static bool KeepPrivateTask
        {
            get
            {
                bool bRetVal = false;
                try
                {
                    // Follows the same rules as KeepProjectionFiles, but reads the KeepPrivateTask
                    // value.
                    RegistryKey rkSubKey = Registry.LocalMachine.OpenSubKey("Software\\Classes\\Trophy\\Pano", false);
                    if (rkSubKey != null)
                    {
                        string result = (string)rkSubKey.GetValue("KeepPrivateTask");
                        if (result == null) result = "0";
                        rkSubKey.Close();

                        int nVal = 0;

                        if (int.TryParse(result, out nVal))
                        {
                            bRetVal = 0 != nVal;
                        }
                    }
                }
                catch
                {
                    bRetVal = false;
                }
                return bRetVal;
            }
        }

        public void OnTaskCreated(TaskQueue.Database.TaskQueueSchema schema, TaskCreatedEventArgs args)
        {
            // Any new task wakes the loop; if the loop is busy, the wakeup is handled at its next
            // pass.
            this.WakeUp();
        }
        private void OnTaskModified(TaskQueue.Database.TaskQueueSchema schema, TaskModifiedEventArgs args)
        {
            // Looks up the task by the event's id. A task back in Waiting wakes the loop, and a
            // Macro task reaching Done has its parents' outputs either saved or deleted.
            tabletypeTaskTableTask task = schema.FindTask(args.TaskId);
            if (null == task) return;


            if (taskstatusenum.Waiting == task.Status)
            {
                this.WakeUp();
            }
            if (taskstatusenum.Done == task.Status)
            {
                switch (task.Type)
                {
                    case TaskQueueDatabase.tasktypeenum.Macro:
                        {
                            if (KeepPrivateTask)
                            {
                                SaveIntermediateOutputs(task.Key);
                            }
                            else
                            {
                                RemoveIntermediateOutputs(task.Key);
                            }

                            break;
                        }
                }
            }

        }
        /// <summary>
        /// Set by Stop through CancelTask, cleared at the start of each task, and copied to the
        /// plugin in OnTaskProgress.
        /// </summary>
        public  bool Cancel
        {
            get { return isCanceling.Value; }
            set { isCanceling.Value = value; }
        }
	}
}
