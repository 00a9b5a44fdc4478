/*
 * Answers the task queue's monitor commands. These report a task list, the last task, a task's
 * info, parents, status, subtype, progress or output paths, and they resume or remove tasks.
 * Create builds an instance only for the ten commands that SupportCommand accepts, and the
 * ProcessCommand property then picks the handler method for that command. Every handler takes the
 * shared static SyncRoot lock and works on entries through the static
 * TaskQueueStorage.TaskQueueSchema. Each reply is a string serialized by ResponseBuilder under a
 * "taskqueue" root, or an empty string in the cases where the task is not found. Progress for
 * Working tasks comes from the static CurrentProgress value, which is set from outside the
 * handlers.
 */
using System;
using System.Collections.Generic;

using System.IO;

using TaskQueue.Database;
using TaskQueue.Services;
using TaskQueue.Utils;
using TaskQueue.Response;

namespace TaskQueue.Requests
{
    public class TaskQueueMonitor : TaskQueueRequest, IRequest, IRequest<string, string>
    {
        /// <summary>
        /// Public, static and shared by all instances, so the handlers run one at a time with each
        /// other and with any other code that locks it. Each schema read and status change below is
        /// done while holding it.
        /// </summary>
        public static object SyncRoot = new Object();

        /// <summary>
        /// Returns null when the command is null or its Command is not one that SupportCommand
        /// accepts, so callers must check the result before using it.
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
        /// Accepts exactly the ten commands that the ProcessCommand switch maps to a handler. A
        /// command added to one list must be added to the other too, or Create will reject it or
        /// ProcessCommand will return null for it.
        /// </summary>
        static bool SupportCommand(TaskQueueCommandSchema.taskqueuecommandenum commandName)
        {
            bool supported = false;

            supported |= (commandName == TaskQueueCommandSchema.taskqueuecommandenum.TasksList);
            supported |= (commandName == TaskQueueCommandSchema.taskqueuecommandenum.LastTask);
            supported |= (commandName == TaskQueueCommandSchema.taskqueuecommandenum.TaskInfo);
            supported |= (commandName == TaskQueueCommandSchema.taskqueuecommandenum.TaskDependentTaskList);
            supported |= (commandName == TaskQueueCommandSchema.taskqueuecommandenum.TaskStatus);
            supported |= (commandName == TaskQueueCommandSchema.taskqueuecommandenum.TaskSubType);
            supported |= (commandName == TaskQueueCommandSchema.taskqueuecommandenum.TaskProgress);
            supported |= (commandName == TaskQueueCommandSchema.taskqueuecommandenum.TaskOutputPath);
            supported |= (commandName == TaskQueueCommandSchema.taskqueuecommandenum.TaskResume);
            supported |= (commandName == TaskQueueCommandSchema.taskqueuecommandenum.TaskRemove);

            return supported;
        }

        // Handler
        protected override ProcessCommand ProcessCommand
        {
            // Builds a new delegate for the current command on every read. The default branch
            // leaves it null, which cannot happen for an instance made through Create because of
            // its SupportCommand check.
            get
            {
                ProcessCommand processCommand = null;

                switch (CommandTaskQueue.Command)
                {
                    case TaskQueueCommandSchema.taskqueuecommandenum.TasksList:
                        processCommand = new ProcessCommand(ProcessList);
                        break;
                    case TaskQueueCommandSchema.taskqueuecommandenum.LastTask:
                        processCommand = new ProcessCommand(ProcessLast);
                        break;
                    case TaskQueueCommandSchema.taskqueuecommandenum.TaskInfo:
                        processCommand = new ProcessCommand(ProcessInfo);
                        break;
                    case TaskQueueCommandSchema.taskqueuecommandenum.TaskDependentTaskList:
                        processCommand = new ProcessCommand(ProcessDependentTaskList);
                        break;
                    case TaskQueueCommandSchema.taskqueuecommandenum.TaskStatus:
                        processCommand = new ProcessCommand(ProcessStatus);
                        break;
                    case TaskQueueCommandSchema.taskqueuecommandenum.TaskSubType:
                        processCommand = new ProcessCommand(ProcessSubType);
                        break;
                    case TaskQueueCommandSchema.taskqueuecommandenum.TaskProgress:
                        processCommand = new ProcessCommand(ProcessProgress);
                        break;
                    case TaskQueueCommandSchema.taskqueuecommandenum.TaskOutputPath:
                        processCommand = new ProcessCommand(ProcessOutputPath);
                        break;
                    case TaskQueueCommandSchema.taskqueuecommandenum.TaskResume:
                        processCommand = new ProcessCommand(ProcessResume);
                        break;
                    case TaskQueueCommandSchema.taskqueuecommandenum.TaskRemove:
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
        /// Lists Macro and Plugin entries, newest first, filtered by the union of the
        /// requested statuses.
        /// </summary>
        string ProcessList()
        {
            string Response;

            lock (SyncRoot)
            {
                // Status starts with no flags. Each requested schema status is matched to the
                // database enum by name and ORed in, so Waiting and Error give Waiting | Error,
                // and All adds the database All value. A name with no database match is skipped,
                // and an empty request list leaves Status at 0.
                TaskQueueDatabase.taskstatusenum Status = 0;
                foreach (TaskQueueCommandSchema.taskqueuestatusenum ls in CommandTaskStatuses.TaskStatus)
                {
                    TaskQueueDatabase.taskstatusenum nStatus = 0;
                    if (ls != TaskQueueCommandSchema.taskqueuestatusenum.All)
                    {
                        if (EnumHelper<TaskQueueDatabase.taskstatusenum>.Parse(ls.ToString(), out nStatus, nStatus))
                        {
                            Status |= nStatus;
                        }
                    }
                    else
                    {
                        Status |= TaskQueueDatabase.taskstatusenum.All;
                    }
                }

                TaskQueueDatabase.tasktypeenum Type = TaskQueueDatabase.tasktypeenum.Macro | TaskQueueDatabase.tasktypeenum.Plugin;
                List<TaskQueueDatabase.tabletypeTaskTableTask> Tasks = TaskQueueStorage.TaskQueueSchema.FindAllTasks(Type, Status, TaskQueueDatabase.taskpriorityenum.All, TaskSortOrder.CreationTimeDesc);

                TaskQueueDatabase.tabletypeTaskTable taskTable = new TaskQueueDatabase.tabletypeTaskTable();
                taskTable.Tasks.AddRange(Tasks);

                Response = ResponseBuilder<TaskQueueDatabase.tabletypeTaskTable>.Serialize("taskqueue", taskTable);
                // Replace changes every occurrence of the text TaskTable in the serialized string,
                // which gives the reply its TasksList element name.
                Response = Response.Replace("TaskTable", "TasksList");
            }
            return Response;
        }

        /// <summary>
        /// Replies with only the key of the last element in the list FindAllTasks returns for Macro
        /// and Plugin tasks of any status. When there is no such task, the reply stays an empty
        /// string.
        /// </summary>
        string ProcessLast()
        {
            string Response;
            lock (SyncRoot)
            {
                Response = string.Empty;

                List<TaskQueueDatabase.tabletypeTaskTableTask> Tasks = TaskQueueStorage.TaskQueueSchema.FindAllTasks(TaskQueueDatabase.tasktypeenum.Macro | TaskQueueDatabase.tasktypeenum.Plugin, TaskQueueDatabase.taskstatusenum.All);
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

        string ProcessInfo()
        {
            string Response;
            lock (SyncRoot)
            {
                // An unknown task id gives an empty reply.
                TaskQueueDatabase.tabletypeTaskTableTask t = TaskQueueStorage.TaskQueueSchema.FindTask(CommandTask.TaskId);

                Response = string.Empty;

                if (t == null)
                {
                    return Response;
                }

                // When no information entry is found for the task, or the entry has no
                // Information, a placeholder whose patient family name is N/A is serialized
                // instead. A known task therefore always gets an information reply.
                TaskQueueDatabase.tabletypeInfoTableInfo i = TaskQueueStorage.TaskQueueSchema.FindTaskInfoByDependencies(t);
                if (i == null)
                {
                    i = new TaskQueueDatabase.tabletypeInfoTableInfo();
                }

                if (i.Information == null)
                {
                    i.Information = new TaskQueueDatabase.tabletypeInfoTableInfoDicomInformation();

                    i.Information.Patient.Name.Family = "N/A";
                }
                TaskQueueDatabase.tabletypeInfoTableInfoDicomInformation informationClone = i.Information.Clone();

                Response = ResponseBuilder<TaskQueueDatabase.tabletypeInfoTableInfoDicomInformation>.Serialize("taskqueue", informationClone);
            }
            return Response;
        }

        /// <summary>
        /// Replies with the task's own key plus the keys of its dependency parents, in stored
        /// order. A task with no dependency entry or no parents gets a reply with no keys added,
        /// and an unknown task gets an empty string.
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
        /// Serializes the whole task entry, or returns an empty string for an unknown id.
        /// ProcessResume and ProcessRemove both end by calling this, so their reply is the entry as
        /// found after their change.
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
        /// Maps a task to the subtype sent to clients. Error tasks are always SubTypeNotAvailable,
        /// every other type is SubTypeNoSubtype.
        /// </summary>
        static TaskQueueDatabase.SubTypeEnum SubTypeFromTaskParam(TaskQueueDatabase.tabletypeTaskTableTask task)
        {
            TaskQueueDatabase.pluginparamtype param = TaskQueueStorage.TaskQueueSchema.FindTaskParams(task);

            TaskQueueDatabase.SubTypeEnum subType = TaskQueueDatabase.SubTypeEnum.Unknown;

            string fileName = string.Empty;
            int type = -1;

            // The switch on type below has only a default branch, so Unknown is never returned: an
            // Error task gives SubTypeNotAvailable and every other task gives SubTypeNoSubtype.
            if (task.Status == TaskQueueDatabase.taskstatusenum.Error)
            {
                subType = TaskQueueDatabase.SubTypeEnum.SubTypeNotAvailable;
            }
            else
            {
                switch (task.Type)
                {
                    default:
                        subType = TaskQueueDatabase.SubTypeEnum.SubTypeNoSubtype;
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

                // An unknown id gives an empty reply; a known task is sent together with its
                // computed subtype.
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
        /// Averages the progress of the macro task's parents, weighting a Registration parent at
        /// 0.1 and any other parent at 1. For example, a Done registration (1.0) and a plugin at
        /// 0.5 give (0.1 + 0.5) / 1.1, about 0.545. A parent that is itself a macro recurses
        /// through GetTaskProgress. Parents that are not found are left out, and if none are
        /// counted the result stays 0.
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
                    if (inner != null)
                    {
                        if (inner.Type == TaskQueueDatabase.tasktypeenum.Registration)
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

                // Guards the division when the dependency lists no parent that could be found.
                if (divider > 0.0)
                {
                    progress /= divider;
                }
            }

            return progress;
        }

        /// <summary>
        /// Progress runs from 0.0 to 1.0. A macro task recurses through its parents. A Done or Error
        /// task counts as 1.0, meaning finished. A Working task reads the shared CurrentProgress, and
        /// every other status counts as 0.
        /// </summary>
        double GetTaskProgress(TaskQueueDatabase.tabletypeTaskTableTask t)
        {
            double progress = 0.0;

            if (t != null)
            {
                if (TaskQueueDatabase.tasktypeenum.Macro == t.Type)
                {
                    progress = this.GetMacroTaskProgress(t);
                }
                else
                {
                    switch (t.Status)
                    {
                        case TaskQueueDatabase.taskstatusenum.Done:
                        case TaskQueueDatabase.taskstatusenum.Error:
                            progress = 1.0;
                            break;

                        case TaskQueueDatabase.taskstatusenum.Working:
                            // CurrentProgress is one static value, so every Working task reports
                            // the same number.
                            progress = CurrentProgress;
                            break;
                        default:
                            progress = 0.0;
                            break;
                    }
                }
                // A task still Working is capped at 0.999, so a client never sees completion
                // before the status changes.
                if (TaskQueueDatabase.taskstatusenum.Working == t.Status)
                    progress = Math.Min(progress, 0.999);
            }

            return progress;
        }

        /// <summary>
        /// Replies with -1 when the task is unknown or Deleted. TaskProgress.Create is called even
        /// when t is null.
        /// </summary>
        string ProcessProgress()
        {
            string Response = string.Empty;

            lock (SyncRoot)
            {
                TaskQueueDatabase.tabletypeTaskTableTask t = TaskQueueStorage.TaskQueueSchema.FindTask(CommandTask.TaskId);

                double progress = 0.0;
                // A Deleted task is reported like an unknown one, so a client polling a removed
                // task gets -1 rather than its last progress.
                if (t == null || t.Status == TaskQueueDatabase.taskstatusenum.Deleted)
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
        /// One value shared by every instance; GetTaskProgress reads it for every Working task.
        /// </summary>
        static TaskQueue.Common.Utils.SafeDouble currentProgress = new TaskQueue.Common.Utils.SafeDouble(0.0);

        public static double CurrentProgress
        {
            get { return currentProgress.Value; }
            set
            {
                // Rounds to two decimals by formatting and then parsing back, both with the
                // current culture, so 0.4567 is stored as 0.46.
                currentProgress.Value = Double.Parse(String.Format("{0:0.00}", value));
            }
        }

        /// <summary>
        /// Only Registration entries have a public output path. Any other type, or a
        /// missing task, gives an empty string.
        /// </summary>
        string GetPublicOutputPath(Guid guid)
        {
            string fileName = string.Empty;

            TaskQueueDatabase.tabletypeTaskTableTask t = TaskQueueStorage.TaskQueueSchema.FindTask(guid);
            if (t != null && t.Type == TaskQueueDatabase.tasktypeenum.Registration)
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
        /// For a macro task the paths come from its parents, and only Registration parents
        /// contribute one. Any other task contributes its own path, and only when it is a
        /// Registration. The reply is always serialized, with an empty list when the task is
        /// unknown or no path was found, and Create receives t even when it is null.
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
                        case TaskQueueDatabase.tasktypeenum.Macro:
                            {
                                TaskQueueDatabase.tabletypeDependencyTableDependency dependency = TaskQueueStorage.TaskQueueSchema.FindTaskDependency(t);
                                if (dependency != null && dependency.Parents != null && dependency.Parents.Parent.Count > 0)
                                {
                                    foreach (TaskQueueDatabase.taskcollectionParent p in dependency.Parents.Parent)
                                    {
                                        string fileName = GetPublicOutputPath(p.Key);

                                        // GetPublicOutputPath signals "no path" with an empty
                                        // string, so the comparison here filters out
                                        // non-Registration parents and parents without params.
                                        if (fileName != string.Empty)
                                        {
                                            fileNames.Add(fileName);
                                        }
                                    }
                                }
                            }
                            break;
                        default:
                            string name = GetPublicOutputPath(t.Key);
                            if (name != string.Empty)
                            {
                                fileNames.Add(name);
                            }
                            break;
                    }
                }
                TaskQueueDatabase.TaskOuptutPath taskOuptutPaths = TaskQueueDatabase.TaskOuptutPath.Create(t, fileNames);
                Response = ResponseBuilder<TaskQueueDatabase.TaskOuptutPath>.Serialize("taskqueue", taskOuptutPaths);
            }
            return Response;
        }

        /// <summary>
        /// Puts failed tasks back to Waiting with no attempts used, first the macro task's parents
        /// and then the task itself. The reply is the status after the change.
        /// </summary>
        string ProcessResume()
        {
            lock (SyncRoot)
            {
                TaskQueueDatabase.tabletypeTaskTableTask t = TaskQueueStorage.TaskQueueSchema.FindTask(CommandTask.TaskId);

                if (t != null)
                {
                    if (t.Type == TaskQueueDatabase.tasktypeenum.Macro)
                    {
                        TaskQueueDatabase.tabletypeDependencyTableDependency dependency = TaskQueueStorage.TaskQueueSchema.FindTaskDependency(t);
                        if (dependency != null && dependency.Parents != null)
                        {
                            foreach (TaskQueueDatabase.taskcollectionParent p in dependency.Parents.Parent)
                            {
                                // Each parent is looked up again by key so that its current status
                                // decides whether it is reset.
                                TaskQueueDatabase.tabletypeTaskTableTask child = TaskQueueStorage.TaskQueueSchema.FindTask(p.Key);
                                // A parent that no longer exists has nothing to reset.
                                if (child == null) continue;

                                // Only Error entries are reset. Waiting, running or finished
                                // parents keep their status.
                                switch (child.Status)
                                {
                                    case TaskQueueDatabase.taskstatusenum.Error:
                                        // The reset goes through ChangeTaskStatus with Waiting and
                                        // 0. NbAttempts is also set to 0 on the entry object that
                                        // FindTask returned.
                                        TaskQueueStorage.TaskQueueSchema.ChangeTaskStatus(child.Key, TaskQueueDatabase.taskstatusenum.Waiting, 0);
                                        child.NbAttempts = 0;
                                        break;

                                    default:
                                        break;
                                }
                            }
                        }
                    }

                    // The macro task itself is handled after its parents, by the same rule: only
                    // an Error status is changed.
                    switch (t.Status)
                    {
                        case TaskQueueDatabase.taskstatusenum.Error:
                            TaskQueueStorage.TaskQueueSchema.ChangeTaskStatus(t.Key, TaskQueueDatabase.taskstatusenum.Waiting, 0);
                            t.NbAttempts = 0;
                            break;

                        default:
                            break;
                    }
                }
            }

            // Called after the lock is released. ProcessStatus takes SyncRoot again and looks the
            // task up afresh, so the reply reflects the status ChangeTaskStatus stored.
            return ProcessStatus();
        }


        /// <summary>
        /// Marks the task Deleted, after first doing the same for a macro task's parents. The rows
        /// stay in the schema with the Deleted status.
        /// </summary>
        string ProcessRemove()
        {
            lock (SyncRoot)
            {
                TaskQueueDatabase.tabletypeTaskTableTask t = TaskQueueStorage.TaskQueueSchema.FindTask(CommandTask.TaskId);

                if (t != null)
                {
                    if (t.Type == TaskQueueDatabase.tasktypeenum.Macro)
                    {
                        TaskQueueDatabase.tabletypeDependencyTableDependency dependency = TaskQueueStorage.TaskQueueSchema.FindTaskDependency(t);
                        if (dependency != null && dependency.Parents != null)
                        {
                            foreach (TaskQueueDatabase.taskcollectionParent p in dependency.Parents.Parent)
                            {
                                // Every listed parent key is marked Deleted whatever its current
                                // status and without being looked up first, unlike ProcessResume,
                                // which checks each parent.
                                TaskQueueStorage.TaskQueueSchema.ChangeTaskStatus(p.Key, TaskQueueDatabase.taskstatusenum.Deleted, 0);
                            }
                        }
                    }

                    TaskQueueStorage.TaskQueueSchema.ChangeTaskStatus(t.Key, TaskQueueDatabase.taskstatusenum.Deleted, 0);
                }
            }

            return ProcessStatus();
        }
    }
}
