using System;
using System.Collections.Generic;

using System.IO;

using TaskQueue.Database;
using TaskQueue.Services;
using TaskQueue.Utils;
using TaskQueue.Response;

namespace TaskQueue.Requests
{
    /// <summary>
    /// Request handler for the monitoring commands listed in SupportCommand. Every handler
    /// serialises its reply under the "taskqueue" root and takes SyncRoot, so all requests of this
    /// class see the schema one at a time.
    /// </summary>
    public class TaskQueueMonitor : TaskQueueRequest, IRequest, IRequest<string, string>
    {
        /// <summary>
        /// Shared by every TaskQueueMonitor instance. Because it is static, concurrent clients wait
        /// on one another rather than on a per-request lock.
        /// </summary>
        public static object SyncRoot = new Object();

        /// <summary>
        /// Returns null when the command is null or is not one of the kinds this class handles, so
        /// a caller can try another request type.
        /// </summary>
        public static TaskQueueMonitor Create(TaskQueueCommandSchema.commandtypeTaskQueue command)
        {
            TaskQueueMonitor request = null;

            if (command != null)
            {
                if (SupportCommand(command.Command))
                {
                    request = new TaskQueueMonitor(command);
                }
            }

            return request;
        }

        protected TaskQueueMonitor(TaskQueueCommandSchema.commandtypeTaskQueue command) :
            base(command)
        {
        }

        /// <summary>
        /// This list and the switch in ProcessCommand must stay in step. A command accepted here
        /// but missing from the switch gets a null handler.
        /// </summary>
        static bool SupportCommand(TaskQueueCommandSchema.taskqueuecommandenum commandName)
        {
            bool supported = false;

            supported |= (commandName == TaskQueueCommandSchema.taskqueuecommandenum.LIST);
            supported |= (commandName == TaskQueueCommandSchema.taskqueuecommandenum.LAST);
            supported |= (commandName == TaskQueueCommandSchema.taskqueuecommandenum.INFO);
            supported |= (commandName == TaskQueueCommandSchema.taskqueuecommandenum.DEPENDENTLIST);
            supported |= (commandName == TaskQueueCommandSchema.taskqueuecommandenum.STATUS);
            supported |= (commandName == TaskQueueCommandSchema.taskqueuecommandenum.SUBTYPE);
            supported |= (commandName == TaskQueueCommandSchema.taskqueuecommandenum.PROGRESS);
            supported |= (commandName == TaskQueueCommandSchema.taskqueuecommandenum.OUTPUTPATH);
            supported |= (commandName == TaskQueueCommandSchema.taskqueuecommandenum.RESUME);
            supported |= (commandName == TaskQueueCommandSchema.taskqueuecommandenum.REMOVE);

            return supported;
        }

        // Handler
        protected override ProcessCommand ProcessCommand
        {
            get
            {
                ProcessCommand processCommand = null;

                // Unsupported commands fall through to a null handler. Create already filters them
                // out, so this only matters if the two lists drift apart.
                switch (CommandTaskQueue.Command)
                {
                    case TaskQueueCommandSchema.taskqueuecommandenum.LIST:
                        processCommand = new ProcessCommand(ProcessList);
                        break;
                    case TaskQueueCommandSchema.taskqueuecommandenum.LAST:
                        processCommand = new ProcessCommand(ProcessLast);
                        break;
                    case TaskQueueCommandSchema.taskqueuecommandenum.INFO:
                        processCommand = new ProcessCommand(ProcessInfo);
                        break;
                    case TaskQueueCommandSchema.taskqueuecommandenum.DEPENDENTLIST:
                        processCommand = new ProcessCommand(ProcessDependentTaskList);
                        break;
                    case TaskQueueCommandSchema.taskqueuecommandenum.STATUS:
                        processCommand = new ProcessCommand(ProcessStatus);
                        break;
                    case TaskQueueCommandSchema.taskqueuecommandenum.SUBTYPE:
                        processCommand = new ProcessCommand(ProcessSubType);
                        break;
                    case TaskQueueCommandSchema.taskqueuecommandenum.PROGRESS:
                        processCommand = new ProcessCommand(ProcessProgress);
                        break;
                    case TaskQueueCommandSchema.taskqueuecommandenum.OUTPUTPATH:
                        processCommand = new ProcessCommand(ProcessOutputPath);
                        break;
                    case TaskQueueCommandSchema.taskqueuecommandenum.RESUME:
                        processCommand = new ProcessCommand(ProcessResume);
                        break;
                    case TaskQueueCommandSchema.taskqueuecommandenum.REMOVE:
                        processCommand = new ProcessCommand(ProcessRemove);
                        break;
                    default:
                        // do nothing - not supported command
                        break;
                }

                return processCommand;
            }
        }

        /// <summary>
        /// Lists MacroTask and ENGINETask entries, newest first, filtered by the union of the
        /// requested statuses.
        /// </summary>
        string ProcessList()
        {
            string Response;

            lock (SyncRoot)
            {
                // The status flags start at zero and are OR-ed together, so requesting several
                // statuses widens the filter rather than narrowing it.
                TaskQueueDatabase.taskstatusenum Status = 0;
                foreach (TaskQueueCommandSchema.taskqueuestatusenum ls in CommandTaskStatuses.TaskStatus)
                {
                    TaskQueueDatabase.taskstatusenum nStatus = 0;
                    // "All" is not parsed by name. It ORs in the full All mask directly.
                    if (ls != TaskQueueCommandSchema.taskqueuestatusenum.All)
                    {
                        if (!EnumHelper<TaskQueueDatabase.taskstatusenum>.Parse(ls.ToString(), out nStatus, nStatus))
                        {
                            Status |= nStatus;
                        }
                    }
                    else
                    {
                        Status |= TaskQueueDatabase.taskstatusenum.All;
                    }
                }

                // Only these two task types are listed. Other task types stay hidden from clients.
                TaskQueueDatabase.tasktypeenum Type = TaskQueueDatabase.tasktypeenum.MacroTask | TaskQueueDatabase.tasktypeenum.ENGINETask;
                List<TaskQueueDatabase.tabletypeTaskTableTask> Tasks = TaskQueueStorage.TaskQueueSchema.FindAllTasks(Type, Status, TaskQueueDatabase.taskpriorityenum.All, TaskSortOrder.CreationTimeDesc);

                TaskQueueDatabase.tabletypeTaskTable taskTable = new TaskQueueDatabase.tabletypeTaskTable();
                taskTable.Tasks.AddRange(Tasks);

                Response = ResponseBuilder<TaskQueueDatabase.tabletypeTaskTable>.Serialize("taskqueue", taskTable);
                // Renames the serialised element so the client receives "TasksList". This is a
                // plain text replace, so every occurrence of "TaskTable" in the XML is renamed,
                // including inside data values.
                Response = Response.Replace("TaskTable", "TasksList");
            }
            return Response;
        }

        /// <summary>
        /// Replies with the Guid of the last task in the order FindAllTasks returns. With no tasks
        /// it replies with an empty string.
        /// </summary>
        string ProcessLast()
        {
            string Response;
            lock (SyncRoot)
            {
                Response = string.Empty;

                List<TaskQueueDatabase.tabletypeTaskTableTask> Tasks = TaskQueueStorage.TaskQueueSchema.FindAllTasks(TaskQueueDatabase.tasktypeenum.MacroTask | TaskQueueDatabase.tasktypeenum.ENGINETask, TaskQueueDatabase.taskstatusenum.All);
                if (Tasks.Count > 0)
                {
                    TaskQueueDatabase.tabletypeTaskTableTask task = Tasks[Tasks.Count - 1];
                    Guid guid = task.Key;

                    TaskQueue.Response.Task res = new TaskQueue.Response.Task();

                    res.TaskId = guid;
                    Response = ResponseBuilder<TaskQueue.Response.Task>.Serialize("taskqueue", res);
                }
            }
            return Response;
        }

        /// <summary>
        /// Replies with the DICOM patient information found through the task's dependencies. It
        /// answers with an empty string when the task id is unknown.
        /// </summary>
        string ProcessInfo()
        {
            string Response;
            lock (SyncRoot)
            {
                TaskQueueDatabase.tabletypeTaskTableTask t = TaskQueueStorage.TaskQueueSchema.FindTask(CommandTask.TaskId);

                Response = string.Empty;

                if (t == null)
                {
                    return Response;
                }

                // When no info record exists, an empty one is used instead, so the reply always
                // has a body for a known task.
                TaskQueueDatabase.tabletypeInfoTableInfo i = TaskQueueStorage.TaskQueueSchema.FindTaskInfoByDependancies(t);
                if (i == null)
                {
                    i = new TaskQueueDatabase.tabletypeInfoTableInfo();
                }

                if (i.Information == null)
                {
                    // With no DICOM information, the family name is set to "N/A" so the client
                    // still receives a patient record.
                    i.Information = new TaskQueueDatabase.tabletypeInfoTableInfoDicomInformation();

                    i.Information.Patient.Name.Family = "N/A";
                }
                // A clone is serialised rather than the stored object. Any placeholder built above
                // is therefore never written into the schema.
                TaskQueueDatabase.tabletypeInfoTableInfoDicomInformation information_clone = i.Information.Clone();

                Response = ResponseBuilder<TaskQueueDatabase.tabletypeInfoTableInfoDicomInformation>.Serialize("taskqueue", information_clone);
            }
            return Response;
        }

        /// <summary>
        /// Replies with the keys of the task's parent entries. The list is empty when there is no
        /// dependency record or it has no parents.
        /// </summary>
        string ProcessDependentTaskList()
        {
            string Response;
            lock (SyncRoot)
            {
                TaskQueueDatabase.tabletypeTaskTableTask t = TaskQueueStorage.TaskQueueSchema.FindTask(CommandTask.TaskId);

                Response = string.Empty;

                if (t == null)
                {
                    return Response;
                }

                TaskDependeciesHandler taskDependeciesHandler = new TaskDependeciesHandler();
                taskDependeciesHandler.TaskId = t.Key;

                TaskQueueDatabase.tabletypeDependencyTableDependency dependency = TaskQueueStorage.TaskQueueSchema.FindTaskDependency(t);
                if (dependency != null && dependency.Parents != null && dependency.Parents.Parent.Count > 0)
                {
                    foreach (TaskQueueDatabase.taskcollectionParent p in dependency.Parents.Parent)
                    {
                        taskDependeciesHandler.Dependencies.Add(p.Key);
                    }
                }

                Response = ResponseBuilder<TaskDependeciesHandler>.Serialize("taskqueue", taskDependeciesHandler);
            }
            return Response;
        }

        /// <summary>
        /// Serialises the stored task row as it is. An unknown task id gives an empty string, which
        /// ProcessResume and ProcessRemove also return.
        /// </summary>
        string ProcessStatus()
        {
            string Response;
            lock (SyncRoot)
            {
                TaskQueueDatabase.tabletypeTaskTableTask t = TaskQueueStorage.TaskQueueSchema.FindTask(CommandTask.TaskId);

                Response = string.Empty;

                if (t != null)
                {
                    Response = ResponseBuilder<TaskQueueDatabase.tabletypeTaskTableTask>.Serialize("taskqueue", t);
                }
            }
            return Response;
        }

        /// <summary>
        /// Console self-check of Dicom.GetMeshType against sample files. It prints "Ok" or "Ko" for
        /// each case and is not reached from any command handler.
        /// </summary>
        static public void TestGetMeshType()
        {
            string fileName = string.Empty;
            int result = -1;
            int value = -1;

            result = TaskQueue.Information.Dicom.GetMeshType(fileName);
            Console.WriteLine("GetMeshType - Empty fileName : {0} -> {1}", (result == value ? "Ok" : "Ko"), result);

            string basePathGypse = @"C:\Northwind\Volumes\Mesh\TaskQueue";
            fileName = @"PlatreBas.dcm";
            value = (int)TaskQueue.Information.Information.MeshType.UPPER;
            result = TaskQueue.Information.Dicom.GetMeshType(GetDicomFile(System.IO.Path.Combine(basePathGypse, fileName)));
            Console.WriteLine("GetMeshType - PlatreBas.dcm : {0} -> {1}", (result == value ? "Ok" : "Ko"), result);

            fileName = @"PlatreHaut.dcm";
            value = (int)TaskQueue.Information.Information.MeshType.UPPER;
            result = TaskQueue.Information.Dicom.GetMeshType(GetDicomFile(System.IO.Path.Combine(basePathGypse, fileName)));
            Console.WriteLine("GetMeshType - PlatreHaut.dcm : {0} -> {1}", (result == value ? "Ok" : "Ko"), result);

            fileName = @"PlatreRegistrated.dcm";
            value = (int)TaskQueue.Information.Information.MeshType.UPPER;
            result = TaskQueue.Information.Dicom.GetMeshType(GetDicomFile(System.IO.Path.Combine(basePathGypse, fileName)));
            Console.WriteLine("GetMeshType - PlatreRegistrated.dcm : {0} -> {1}", (result == value ? "Ok" : "Ko"), result);

            fileName = @"Platre";
            value = (int)TaskQueue.Information.Information.MeshType.UPPER;
            result = TaskQueue.Information.Dicom.GetMeshType(GetDicomFile(System.IO.Path.Combine(basePathGypse, fileName)));
            Console.WriteLine("GetMeshType - Platre Dir : {0} -> {1}", (result == value ? "Ok" : "Ko"), result);

            string basePathAlginate = @"C:\Northwind\Volumes\Mesh\TaskQueue";
            fileName = @"AlginateBas.dcm";
            value = (int)TaskQueue.Information.Information.MeshType.LOWER;
            result = TaskQueue.Information.Dicom.GetMeshType(GetDicomFile(System.IO.Path.Combine(basePathAlginate, fileName)));
            Console.WriteLine("GetMeshType - AlginateBas.dcm : {0} -> {1}", (result == value ? "Ok" : "Ko"), result);

            fileName = @"AlginateHaut.dcm";
            value = (int)TaskQueue.Information.Information.MeshType.LOWER;
            result = TaskQueue.Information.Dicom.GetMeshType(GetDicomFile(System.IO.Path.Combine(basePathAlginate, fileName)));
            Console.WriteLine("GetMeshType - AlginateHaut.dcm : {0} -> {1}", (result == value ? "Ok" : "Ko"), result);

            fileName = @"AlginateRegistrated.dcm";
            value = (int)TaskQueue.Information.Information.MeshType.LOWER;
            result = TaskQueue.Information.Dicom.GetMeshType(GetDicomFile(System.IO.Path.Combine(basePathAlginate, fileName)));
            Console.WriteLine("GetMeshType - AlginateRegistrated.dcm : {0} -> {1}", (result == value ? "Ok" : "Ko"), result);

            fileName = @"Alginate";
            value = (int)TaskQueue.Information.Information.MeshType.LOWER;
            result = TaskQueue.Information.Dicom.GetMeshType(GetDicomFile(System.IO.Path.Combine(basePathAlginate, fileName)));
            Console.WriteLine("GetMeshType - Alginate Dir : {0} -> {1}", (result == value ? "Ok" : "Ko"), result);
        }

        /// <summary>
        /// If the path is a directory, this returns its first top-level *.dcm file. Otherwise, or
        /// when the directory holds no such file, it returns the path unchanged.
        /// </summary>
        static string GetDicomFile(string fileName)
        {
            if (Directory.Exists(fileName))
            {
                string[] files = Directory.GetFiles(fileName, "*.dcm", SearchOption.TopDirectoryOnly);
                if (files.Length > 0)
                {
                    fileName = files[0];
                }
            }
            Console.WriteLine(fileName);

            return fileName;
        }

        /// <summary>
        /// Maps a task to the subtype sent to clients. Error tasks are always SubError. Only the
        /// ScanToStl and StlToDicom engine types inspect their output mesh, and every other type is
        /// SubNone.
        /// </summary>
        static TaskQueueDatabase.SubTypeEnum SubTypeFromTaskParam(TaskQueueDatabase.tabletypeTaskTableTask task)
        {
            TaskQueueDatabase.pluginparamtype param = TaskQueueStorage.TaskQueueSchema.FindTaskParams(task);

            TaskQueueDatabase.SubTypeEnum subType = TaskQueueDatabase.SubTypeEnum.SubUnknown;

            string fileName = string.Empty;
            int type = -1;

            // The Error status is checked first, so a failed task never opens its output file.
            if (task.Status == TaskQueueDatabase.taskstatusenum.Error)
            {
                subType = TaskQueueDatabase.SubTypeEnum.SubError;
            }
            else
            {
                switch (task.Type)
                {
                    case TaskQueueDatabase.tasktypeenum.ENGINEScanToStl:
                    case TaskQueueDatabase.tasktypeenum.ENGINEStlToDicom:
                        // Needs the task parameters and their Output to be present, because no
                        // null check is made before reading FullName.
                        fileName = param.Output.FullName;
                        fileName = GetDicomFile(fileName);

                        type = TaskQueue.Information.Dicom.GetMeshType(fileName);
                        // Mesh types map to subtypes one to one: UPPER to Imported, LOWER to
                        // Exported, and the two CAST kinds to the Reader variants. Anything else,
                        // including -1, gives SubUnknown.
                        switch (type)
                        {
                            case ((int)TaskQueue.Information.Information.MeshType.UPPER):
                                subType = TaskQueueDatabase.SubTypeEnum.SubImported;
                                break;
                            case ((int)TaskQueue.Information.Information.MeshType.LOWER):
                                subType = TaskQueueDatabase.SubTypeEnum.SubExported;
                                break;
                            case ((int)TaskQueue.Information.Information.MeshType.UPPER_CAST):
                                subType = TaskQueueDatabase.SubTypeEnum.SubReaderImported;
                                break;
                            case ((int)TaskQueue.Information.Information.MeshType.LOWER_CAST):
                                subType = TaskQueueDatabase.SubTypeEnum.SubReaderExported;
                                break;
                            default:
                                subType = TaskQueueDatabase.SubTypeEnum.SubUnknown;
                                break;
                        }

                        break;

                    default:
                        subType = TaskQueueDatabase.SubTypeEnum.SubNone;
                        break;
                }
            }

            return subType;
        }

        string ProcessSubType()
        {
            string Response;
            lock (SyncRoot)
            {
                TaskQueueDatabase.tabletypeTaskTableTask t = TaskQueueStorage.TaskQueueSchema.FindTask(CommandTask.TaskId);

                Response = string.Empty;

                if (t != null)
                {
                    TaskQueueDatabase.TaskSubType taskSubType = TaskQueueDatabase.TaskSubType.Create(t, SubTypeFromTaskParam(t));

                    Response = ResponseBuilder<TaskQueueDatabase.TaskSubType>.Serialize("taskqueue", taskSubType);
                }
            }
            return Response;
        }

        /// <summary>
        /// Averages the progress of a macro task's parent entries. A registration entry is weighted
        /// 0.1 and every other entry 1.0. Example: parts at 0.5 and 1.0 plus a finished
        /// registration give (0.5 + 1.0 + 0.1) / 2.1 ≈ 0.76.
        /// </summary>
        double GetMacroTaskProgress(TaskQueueDatabase.tabletypeTaskTableTask task)
        {
            double progress = 0.0;

            TaskQueueDatabase.tabletypeDependencyTableDependency dependency = TaskQueueStorage.TaskQueueSchema.FindTaskDependency(task);
            if (dependency != null && dependency.Parents != null)
            {
                double divider = 0.0;
                foreach (TaskQueueDatabase.taskcollectionParent p in dependency.Parents.Parent)
                {
                    TaskQueueDatabase.tabletypeTaskTableTask inner = TaskQueueStorage.TaskQueueSchema.FindTask(p.Key);
                    // Parent keys that no longer resolve to a task are skipped and add nothing to
                    // the divider.
                    if (inner != null)
                    {
                        if (inner.Type == TaskQueueDatabase.tasktypeenum.ENGINERegistrationTask)
                        {
                            // registration is counted for 10 %
                            progress += this.GetTaskProgress(inner) / 10.0;
                            divider += 0.1;
                        }
                        else
                        {
                            progress += this.GetTaskProgress(inner);
                            divider++;
                        }
                    }
                }

                // With no resolvable parents the divider stays 0, and the progress remains 0.0
                // instead of dividing by zero.
                if (divider > 0.0)
                {
                    progress /= divider;
                }
            }

            return progress;
        }

        /// <summary>
        /// Progress runs from 0.0 to 1.0. A macro task recurses through its parents. An Error task
        /// counts as 1.0, meaning finished. A Started task reads the shared CurrentProgress, and
        /// every other status counts as 0.
        /// </summary>
        double GetTaskProgress(TaskQueueDatabase.tabletypeTaskTableTask t)
        {
            double progress = 0.0;

            if (t != null)
            {
                if ((int)TaskQueueDatabase.tasktypeenum.MacroTask == (int)t.Type)
                {
                    progress = this.GetMacroTaskProgress(t);
                }
                else
                {
                    switch (t.Status)
                    {
                        case TaskQueueDatabase.taskstatusenum.Error:
                            progress = 1.0;
                            break;

                        case TaskQueueDatabase.taskstatusenum.Started:
                            // CurrentProgress is one static value, so every Started task reports
                            // the same number.
                            progress = CurrentProgress;
                            break;
                        default:
                            progress = 0.0;
                            break;
                    }
                }
                // A task still Started is capped at 0.999, so a client never sees completion
                // before the status changes.
                if (TaskQueueDatabase.taskstatusenum.Started == t.Status)
                    progress = Math.Min(progress, 0.999);
            }

            return progress;
        }

        /// <summary>
        /// Replies with -1 when the task is unknown or Removed. TaskProgress.Create is called even
        /// when t is null.
        /// </summary>
        string ProcessProgress()
        {
            string Response = string.Empty;

            lock (SyncRoot)
            {
                TaskQueueDatabase.tabletypeTaskTableTask t = TaskQueueStorage.TaskQueueSchema.FindTask(CommandTask.TaskId);

                double progress = 0.0;
                if (t == null || t.Status == TaskQueueDatabase.taskstatusenum.Removed)
                {
                    progress = -1;
                }
                else
                {
                    progress = this.GetTaskProgress(t);
                }

                TaskQueueDatabase.TaskProgress taskProgress = TaskQueueDatabase.TaskProgress.Create(t, progress);
                Response = ResponseBuilder<TaskQueueDatabase.TaskProgress>.Serialize("taskqueue", taskProgress);
            }

            return Response;
        }

        /// <summary>
        /// Progress of the running engine task, shared by all monitors.
        /// </summary>
        static TaskQueue.Common.Utils.SafeDouble currentProgress = new TaskQueue.Common.Utils.SafeDouble(0.0);

        public static double CurrentProgress
        {
            get { return currentProgress.Value; }
            set
            {
                // Rounds to two decimals before storing, for example 0.4567 becomes 0.46. Format
                // and Parse both use the current culture, so the decimal separator round-trips.
                string doubleToBeConvert = String.Format("{0:0.00}", value);
                currentProgress.Value = Double.Parse(doubleToBeConvert);
            }
        }

        /// <summary>
        /// Only ENGINERegistrationTask entries have a public output path. Any other type, or a
        /// missing task, gives an empty string.
        /// </summary>
        string GetPublicOuputpath(Guid guid)
        {
            string fileName = string.Empty;

            TaskQueueDatabase.tabletypeTaskTableTask t = TaskQueueStorage.TaskQueueSchema.FindTask(guid);
            if (t != null && t.Type == TaskQueueDatabase.tasktypeenum.ENGINERegistrationTask)
            {
                TaskQueueDatabase.pluginparamtype param = TaskQueueStorage.TaskQueueSchema.FindTaskParams(t);
                if (param != null)
                {
                    fileName = param.Output.FullName;
                }
            }

            return fileName;
        }

        /// <summary>
        /// For a macro task this collects the registration outputs of its parents. For any other
        /// task it uses the task's own output. Empty paths are dropped, so the list may be empty.
        /// </summary>
        string ProcessOutputPath()
        {
            string Response = string.Empty;
            lock (SyncRoot)
            {
                TaskQueueDatabase.tabletypeTaskTableTask t = TaskQueueStorage.TaskQueueSchema.FindTask(CommandTask.TaskId);
                List<string> fileNames = new List<string>();
                if (t != null)
                {
                    switch (t.Type)
                    {
                        case TaskQueueDatabase.tasktypeenum.MacroTask:
                            {
                                TaskQueueDatabase.tabletypeDependencyTableDependency dependency = TaskQueueStorage.TaskQueueSchema.FindTaskDependency(t);
                                if (dependency != null && dependency.Parents != null && dependency.Parents.Parent.Count > 0)
                                {
                                    foreach (TaskQueueDatabase.taskcollectionParent p in dependency.Parents.Parent)
                                    {
                                        string fileName = GetPublicOuputpath(p.Key);

                                        if (fileName != string.Empty)
                                        {
                                            fileNames.Add(fileName);
                                        }
                                    }
                                }
                            }
                            break;
                        default:
                            string name = GetPublicOuputpath(t.Key);
                            if (name != string.Empty)
                            {
                                fileNames.Add(name);
                            }
                            break;
                    }
                }
                // Create is called even when t is null, and then fileNames is empty.
                TaskQueueDatabase.TaskOuptutPath taskOuptutPaths = TaskQueueDatabase.TaskOuptutPath.Create(t, fileNames);
                Response = ResponseBuilder<TaskQueueDatabase.TaskOuptutPath>.Serialize("taskqueue", taskOuptutPaths);
            }
            return Response;
        }

        /// <summary>
        /// Puts user-cancelled tasks back to ReadyToStart, first the macro task's parents and then
        /// the task itself. The reply is the status after the change.
        /// </summary>
        string ProcessResume()
        {
            lock (SyncRoot)
            {
                TaskQueueDatabase.tabletypeTaskTableTask t = TaskQueueStorage.TaskQueueSchema.FindTask(CommandTask.TaskId);

                if (t != null)
                {
                    if (t.Type == TaskQueueDatabase.tasktypeenum.MacroTask)
                    {
                        TaskQueueDatabase.tabletypeDependencyTableDependency dependency = TaskQueueStorage.TaskQueueSchema.FindTaskDependency(t);
                        if (dependency != null && dependency.Parents != null)
                        {
                            foreach (TaskQueueDatabase.taskcollectionParent p in dependency.Parents.Parent)
                            {
                                TaskQueueDatabase.tabletypeTaskTableTask child = TaskQueueStorage.TaskQueueSchema.FindTask(p.Key);

                                // Only CancelOnUserDemand entries are reset. Running, finished or
                                // failed parents keep their status.
                                switch (child.Status)
                                {
                                    case TaskQueueDatabase.taskstatusenum.CancelOnUserDemand:
                                        TaskQueueStorage.TaskQueueSchema.ChangeTaskStatus(child.Key, TaskQueueDatabase.taskstatusenum.ReadyToStart, 0);
                                        // Sets the attempt count on the object returned by
                                        // FindTask after ChangeTaskStatus has been called.
                                        child.NbAttempts = 0;
                                        break;

                                    default:
                                        break;
                                }
                            }
                        }
                    }

                    switch (t.Status)
                    {
                        case TaskQueueDatabase.taskstatusenum.CancelOnUserDemand:
                            TaskQueueStorage.TaskQueueSchema.ChangeTaskStatus(t.Key, TaskQueueDatabase.taskstatusenum.ReadyToStart, 0);
                            break;

                        default:
                            break;
                    }
                }
            }

            // Called after the lock is released. ProcessStatus takes SyncRoot again, so the status
            // it returns could reflect a change made in between.
            return ProcessStatus();
        }


        /// <summary>
        /// Marks the task Removed, after first doing the same for a macro task's parents. The rows
        /// stay in the schema with the Removed status.
        /// </summary>
        string ProcessRemove()
        {
            lock (SyncRoot)
            {
                TaskQueueDatabase.tabletypeTaskTableTask t = TaskQueueStorage.TaskQueueSchema.FindTask(CommandTask.TaskId);

                if (t != null)
                {
                    if (t.Type == TaskQueueDatabase.tasktypeenum.MacroTask)
                    {
                        TaskQueueDatabase.tabletypeDependencyTableDependency dependency = TaskQueueStorage.TaskQueueSchema.FindTaskDependency(t);
                        if (dependency != null && dependency.Parents != null)
                        {
                            foreach (TaskQueueDatabase.taskcollectionParent p in dependency.Parents.Parent)
                            {
                                TaskQueueStorage.TaskQueueSchema.ChangeTaskStatus(p.Key, TaskQueueDatabase.taskstatusenum.Removed, 0);
                            }
                        }
                    }

                    TaskQueueStorage.TaskQueueSchema.ChangeTaskStatus(t.Key, TaskQueueDatabase.taskstatusenum.Removed, 0);
                }
            }

            return ProcessStatus();
        }
    }
}
