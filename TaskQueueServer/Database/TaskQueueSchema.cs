/*
 * Keeps a task queue's state in four in-memory tables (tasks, task information, plugin parameters,
 * dependencies) that share one lock and one missing-entry delegate, and raises events when tasks
 * are created or changed. Register builds the tables and must run before the other methods.
 * Creation methods insert rows under the lock and fire TaskCreated after releasing it.
 * ChangeTaskStatus updates a task, fires TaskModified, then recomputes the status of a macro task
 * that lists it as a parent, which calls ChangeTaskStatus again for the macro. FindNextTask picks,
 * by priority tier, a task whose parent tasks are all Done.
 */
namespace TaskQueue.Database
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Diagnostics;
    using TaskQueue.Common.Utils;
    using TaskQueue.Core;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Table lookups, inserts and clears in this class are wrapped in syncRoot, and the events are
    /// raised only after these methods release it, so handlers do not run while these methods hold
    /// the schema lock.
    /// </summary>
    [Serializable]
    public class TaskQueueSchema
    {
        // object to use to lock the schema during operations.
        private object syncRoot = new object();
        /// <summary>
        /// Exposed so callers can hold the same lock across several calls; because a C# lock can be
        /// taken again by the thread that holds it, the schema's own methods still work while a
        /// caller holds it.
        /// </summary>
        public object SyncRoot { get { return syncRoot; } }

        // the delegate to invoke when a wanted table is not registered in the schema.
        private TaskQueueDatabase.MissingEntryDelegate missingEntry;

        #region Private

        /// <summary>
        /// The definition table for tasks.
        /// </summary>
        private TaskQueueDatabase.tabletypeTaskTable taskTable;

        /// <summary>
        /// The information table for task information.
        /// </summary>
        private TaskQueueDatabase.tabletypeInfoTable taskInfoTable;

        /// <summary>
        /// The Parameters for task (plugin parameters).
        /// </summary>
        private TaskQueueDatabase.tabletypeParamTable taskParamTable;

        /// <summary>
        /// The dependencies for the tasks.
        /// </summary>
        private TaskQueueDatabase.tabletypeDependencyTable taskDependencyTable;
        #endregion

        /// <summary>
        /// Leaves all four tables null; until Register runs, Clear, the creation methods and the
        /// lookups throw NullReferenceException.
        /// </summary>
        public TaskQueueSchema()
        {
        }

        /// <summary>
        /// Registers this schema.
        /// </summary>
        public void Register(TaskQueueDatabase.MissingEntryDelegate missingEntry)
        {
            this.missingEntry = missingEntry;
            // Each table gets the same missing-entry delegate. Calling Register again replaces all
            // four tables with newly constructed ones, so rows held by the old tables are no
            // longer reachable through the schema.
            this.taskTable = new TaskQueueDatabase.tabletypeTaskTable(missingEntry);
            this.taskInfoTable = new TaskQueueDatabase.tabletypeInfoTable(missingEntry);
            this.taskParamTable = new TaskQueueDatabase.tabletypeParamTable(missingEntry);
            this.taskDependencyTable = new TaskQueueDatabase.tabletypeDependencyTable(missingEntry);

        }

        public void Clear()
        {
            // One lock around all four clears means a reader that also takes syncRoot sees either
            // every table before the clear or every table after it.
            lock (this.syncRoot)
            {
                this.taskTable.Clear();
                this.taskInfoTable.Clear();
                this.taskParamTable.Clear();
                this.taskDependencyTable.Clear();
            }
        }

        #region TaskCreatedEvent
        /// <summary>
        /// Backing delegate for TaskCreated; the field has the same name as its delegate type. The
        /// Synchronized accessors lock on this instance, which is a different lock from syncRoot.
        /// </summary>
        private TaskCreatedEvent TaskCreatedEvent;
        public event TaskCreatedEvent TaskCreated
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                TaskCreatedEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                TaskCreatedEvent -= value;
            }
        }

        /// <summary>
        /// Traces the creation, then passes only task.Key to handlers. A handler exception is
        /// written to the console and not rethrown, so the creating method still returns its task;
        /// handlers after the throwing one in the multicast chain are not called.
        /// </summary>
        public void FireTaskCreated(TaskQueueDatabase.tabletypeTaskTableTask task)
        {
            if (task == null)
                return;

            TraceLog.WriteInformation((int)MessageId.Tables, (int)Verbose.V0, "TaskQueueSchema", String.Format("task created: {0} ({1}))", task.Uid, task.Type.ToString()));

            if (TaskCreatedEvent == null)
                return;

            try
            {
                TaskCreatedEvent(this, new TaskCreatedEventArgs(task.Key));
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.StackTrace);
                Console.WriteLine("FireTaskCreated");
                Console.WriteLine(exc.Message);
            }
        }

        #endregion

        #region Task and dependancies creation

        /// <summary>
        /// Builds one dependency row for the task and adds every given id as a parent, inside the
        /// lock. The modified event is raised after the lock, and only when fireEvent is set;
        /// CreateMacroTask passes false because it reports the new task through TaskCreated
        /// instead.
        /// </summary>
        public void AddTaskDepend(TaskQueueDatabase.tabletypeTaskTableTask task, List<Guid> taskDependencies, bool fireEvent)
        {
            TaskQueueDatabase.tabletypeDependencyTableDependency dependencies;
            lock (this.syncRoot)
            {
                //Create tasks dependency
                dependencies = TaskQueueDatabase.tabletypeDependencyTableDependency.Create(task);
                dependencies.Parents.AddParents(taskDependencies);
                this.taskDependencyTable.Insert(dependencies);
            }

            if (fireEvent)
            {
                Console.Write("Dependencies Added\r\n  -> {0}", task.Key);
                this.FireTaskDependModified(task);
            }
        }

        /// <summary>
        /// Create a macro task with dependencies and a priority level.
        /// </summary>
        /// <param name="taskDependencies">Dependencies list.</param>
        /// <param name="priority">Priority Level.</param>
        public TaskQueueDatabase.tabletypeTaskTableTask CreateMacroTask(List<Guid> taskDependencies, TaskQueueDatabase.taskpriorityenum priority)
        {
            // Builds a macro task whose parameters come from an empty pluginparamtype and whose
            // parents are the given tasks; UpdateMacroTaskStatus later derives the macro's status
            // from those parents. Task and parameter rows are inserted in one lock section and the
            // dependency row in a second one through AddTaskDepend, so a lock-taking reader can
            // briefly find the macro without its dependency row, and FindMacroTaskOf passes such a
            // macro over.
            TaskQueueDatabase.tabletypeTaskTableTask task = new TaskQueueDatabase.tabletypeTaskTableTask();
            lock (this.syncRoot)
            {
                //Create task:
                task = TaskQueueDatabase.tabletypeTaskTableTask.Create(TaskQueueDatabase.tasktypeenum.Macro, priority);
                taskTable.Insert(task);

                //Create plugin parameters.
                TaskQueueDatabase.pluginparamtype param = TaskQueueDatabase.pluginparamtype.Create(task, new TaskQueueDatabase.pluginparamtype());
                taskParamTable.Insert(param);
            }

            if (task != null)
            {
                //Create tasks dependency
                AddTaskDepend(task, taskDependencies, false);
                FireTaskCreated(task);
            }

            return task;
        }

        /// <summary>
        /// Create a Reconstruction Task.
        /// </summary>
        /// <param name="dicomInfo">Task information.</param>
        /// <param name="priority">Priority Level.</param>
        public TaskQueueDatabase.tabletypeTaskTableTask CreateTaskReconstruction(TaskQueueDatabase.pluginparamtype plugin, TaskQueueDatabase.tabletypeInfoTableInfoDicomInformation dicomInfo, TaskQueueDatabase.taskpriorityenum priority)
        {
            // When the plugin is not a reconstruction plugin, the returned object is the
            // default-constructed task made here: it is in no table and no event is fired.
            // Otherwise the task, info, parameter and dependency rows are all built first and then
            // inserted in one lock section, so a lock-taking reader finds all four or none. The
            // dependency row gets no parents in this method.
            TaskQueueDatabase.tabletypeTaskTableTask task = new TaskQueueDatabase.tabletypeTaskTableTask();
            //if plugin, parameter not found, don't create the task.
            if (plugin.IsReconstruction == false)
                return task;

            lock (this.syncRoot)
            {
                //Create task:
                task = TaskQueueDatabase.tabletypeTaskTableTask.Create(TaskQueueDatabase.tasktypeenum.Reconstruction, priority);
                
                //Create task info with User Information and DICOM Information
                TaskQueueDatabase.tabletypeInfoTableInfo info = TaskQueueDatabase.tabletypeInfoTableInfo.Create(task, dicomInfo);

                //Create plugin parameters.
                TaskQueueDatabase.pluginparamtype param = TaskQueueDatabase.pluginparamtype.Create(task, plugin);
                
                //Create tasks dependency
                TaskQueueDatabase.tabletypeDependencyTableDependency dependencies = TaskQueueDatabase.tabletypeDependencyTableDependency.Create(task);

                this.taskTable.Insert(task);
                this.taskInfoTable.Insert(info);
                this.taskParamTable.Insert(param);
                this.taskDependencyTable.Insert(dependencies);
            }

            this.FireTaskCreated(task);

            return task;
        }

        /// <summary>
        /// Create a Stitch Task.
        /// </summary>
        /// <param name="priority">Priority Level.</param>
        public TaskQueueDatabase.tabletypeTaskTableTask CreateTaskStitcher(TaskQueueDatabase.pluginparamtype plugin, TaskQueueDatabase.taskpriorityenum priority)
        {
            // Same early return as the reconstruction method when the plugin is not a stitcher.
            // Only a task row and a parameter row are inserted, with no info or dependency row;
            // IsTaskDependenciesDone counts a task whose dependency lookup returns null as ready.
            TaskQueueDatabase.tabletypeTaskTableTask task = new TaskQueueDatabase.tabletypeTaskTableTask();
            //if plugin, parameter not found, don't create the task.
            if (plugin.IsStitcher == false)
                return task;

            lock (this.syncRoot)
            {
                //Create task:
                task = TaskQueueDatabase.tabletypeTaskTableTask.Create(TaskQueueDatabase.tasktypeenum.Stitch, priority);

                //Create plugin parameters.
                TaskQueueDatabase.pluginparamtype param = TaskQueueDatabase.pluginparamtype.Create(task, plugin);

                this.taskTable.Insert(task);
                this.taskParamTable.Insert(param);
            }

            this.FireTaskCreated(task);

            return task;
        }

        /// <summary>
        /// Create a Segmentation Task.
        /// </summary>
        /// <param name="priority">Priority Level.</param>
        public TaskQueueDatabase.tabletypeTaskTableTask CreateTaskSegmentation(TaskQueueDatabase.pluginparamtype plugin, TaskQueueDatabase.taskpriorityenum priority)
        {
            // Same pattern as CreateTaskStitcher, gated on IsSegmentation: task and parameter rows
            // only.
            TaskQueueDatabase.tabletypeTaskTableTask task = new TaskQueueDatabase.tabletypeTaskTableTask();
            //if plugin, parameter not found, don't create the task.
            if (plugin.IsSegmentation == false)
                return task;

            lock (this.syncRoot)
            {
                //Create task:
                task = TaskQueueDatabase.tabletypeTaskTableTask.Create(TaskQueueDatabase.tasktypeenum.Segmentation, priority);

                //Create plugin parameters.
                TaskQueueDatabase.pluginparamtype param = TaskQueueDatabase.pluginparamtype.Create(task, plugin);

                this.taskTable.Insert(task);
                this.taskParamTable.Insert(param);
            }

            this.FireTaskCreated(task);

            return task;
        }

        /// <summary>
        /// Create a Registration Task.
        /// </summary>
        /// <param name="priority">Priority Level.</param>
        public TaskQueueDatabase.tabletypeTaskTableTask CreateTaskRegistration(TaskQueueDatabase.pluginparamtype plugin, TaskQueueDatabase.taskpriorityenum priority)
        {
            // Same pattern as CreateTaskStitcher, gated on IsRegistration: task and parameter rows
            // only.
            TaskQueueDatabase.tabletypeTaskTableTask task = new TaskQueueDatabase.tabletypeTaskTableTask();
            //if plugin, parameter not found, don't create the task.
            if (plugin.IsRegistration == false)
                return task;

            lock (this.syncRoot)
            {
                //Create task:
                task = TaskQueueDatabase.tabletypeTaskTableTask.Create(TaskQueueDatabase.tasktypeenum.Registration, priority);

                //Create plugin parameters.
                TaskQueueDatabase.pluginparamtype param = TaskQueueDatabase.pluginparamtype.Create(task, plugin);

                this.taskTable.Insert(task);
                this.taskParamTable.Insert(param);
            }

            this.FireTaskCreated(task);

            return task;
        }

        public TaskQueueDatabase.tabletypeTaskTableTask CreateTaskPublication(TaskQueueDatabase.pluginparamtype plugin, TaskQueueDatabase.taskpriorityenum priority )
        {
            // Unlike the other plugin-based creators, this one makes no kind check on the plugin,
            // so a task is created for any parameter object passed in. Only the task and parameter
            // rows are inserted. RemovePrivateTaskOutput leaves the output directory of tasks of
            // this type in place.
            TaskQueueDatabase.tabletypeTaskTableTask task = new TaskQueueDatabase.tabletypeTaskTableTask();
            lock (this.syncRoot)
            {
                //Create task:
                task = TaskQueueDatabase.tabletypeTaskTableTask.Create(TaskQueueDatabase.tasktypeenum.Publication, priority);

                //Create plugin parameters.
                TaskQueueDatabase.pluginparamtype param = TaskQueueDatabase.pluginparamtype.Create(task, plugin);

                //Create task dependencies.
                TaskQueueDatabase.tabletypeDependencyTableDependency dependencies = TaskQueueDatabase.tabletypeDependencyTableDependency.Create(task);

                this.taskTable.Insert(task);
                this.taskParamTable.Insert(param);
            }

            this.FireTaskCreated(task);

            return task;
        }

        #endregion

        #region TaskModifiedEvent

        /// <summary>
        /// Shared backing delegate for all modification events; handlers tell them apart by the
        /// table name in the event args: Task from FireTaskModified, TaskDependencies from
        /// FireTaskDependModified, TaskParams from FireTaskParamModified.
        /// </summary>
        private TaskModifiedEvent TaskModifiedEvent;
        public event TaskModifiedEvent TaskModified
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                TaskModifiedEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                TaskModifiedEvent -= value;
            }
        }

        /// <summary>
        /// Unlike the other two modification firers, this one traces the new status and error code
        /// before raising the event; handler exceptions are written to the console and not
        /// rethrown.
        /// </summary>
        private void FireTaskModified(TaskQueueDatabase.tabletypeTaskTableTask task)
        {
            if (task == null)
                return;

            TraceLog.WriteInformation((int)MessageId.Tables, (int)Verbose.V0, "TaskQueueSchema", String.Format(
                "task changed: {0} ({1}) status={2} errorCode={3})", task.Uid, 
                task.Type.ToString(), task.Status.ToString(), task.ErrorCode.ToString()));

            if (TaskModifiedEvent == null)
                return;

            try
            {
                TaskModifiedEvent(this, new TaskModifiedEventArgs(task.Key, TaskQueueSchemaSerializer.TableName.Task));
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.StackTrace);
                Console.WriteLine("FireTaskModified");
                Console.WriteLine(exc.Message);
            }
        }

        private void FireTaskDependModified(TaskQueueDatabase.tabletypeTaskTableTask task)
        {
            if (task == null)
                return;

            if (TaskModifiedEvent == null)
                return;

            try
            {
                TaskModifiedEvent(this, new TaskModifiedEventArgs(task.Key, TaskQueueSchemaSerializer.TableName.TaskDependencies));
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.StackTrace);
                Console.WriteLine("FireTaskDependModified");
                Console.WriteLine(exc.Message);
            }
        }

        /// <summary>
        /// Public so that code changing a task's parameter row can notify handlers; like the other
        /// firers it does nothing for a null task or when no handler is attached.
        /// </summary>
        public void FireTaskParamModified(TaskQueueDatabase.tabletypeTaskTableTask task)
        {
            if (task == null)
                return;

            if (TaskModifiedEvent == null)
                return;

            try
            {
                TaskModifiedEvent(this, new TaskModifiedEventArgs(task.Key, TaskQueueSchemaSerializer.TableName.TaskParams));
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.StackTrace);
                Console.WriteLine("FireTaskDependModified");
                Console.WriteLine(exc.Message);
            }
        }
       

        /// <summary>
        /// Non-macro tasks count attempts: entering Working adds one, and Canceled from Working
        /// takes one back, so a cancelled run is not counted. An Error reported while NbAttempts is
        /// below 2 is stored as Waiting with error code 0, so the task is queued again. Trace:
        /// attempts 0, Working gives 1, Error gives Waiting; Working again gives 2, and Error now
        /// stays Error.
        /// </summary>
        public void ChangeTaskStatus(Guid taskId, TaskQueueDatabase.taskstatusenum status, int errorCode)
        {
            // An unknown id returns without any change or event. The existence check and the
            // lookup below each take the lock separately.
            if (!Exists(taskId))
                return;

            TaskQueueDatabase.tabletypeTaskTableTask task = FindTask(taskId);
            
            bool changed;
            lock (this.syncRoot)
            {
                // changed compares the requested values with the stored ones, before any retry
                // rewrite, so an Error turned into Waiting still updates ModifiedDate when it
                // differs from the old state.
                changed = false;
                changed |= (status != task.Status);
                changed |= (errorCode != task.ErrorCode);
                
                if (changed == true)
                    task.ModifiedDate = DateTime.Now;

                // Read before Status is overwritten, because the cancel rule below needs the
                // previous state.
                bool wasWorking = (task.Status == TaskQueueDatabase.taskstatusenum.Working);
                task.Status = status;
                task.ErrorCode = errorCode;

                if (task.Type != TaskQueueDatabase.tasktypeenum.Macro)
                {
                    if (status == TaskQueueDatabase.taskstatusenum.Working)
                        task.NbAttempts++;

                    if (status == TaskQueueDatabase.taskstatusenum.Canceled && wasWorking)
                        task.NbAttempts--;
                    
                    if(status == TaskQueueDatabase.taskstatusenum.Error && task.NbAttempts < 2 )
                    {
                        task.Status = TaskQueueDatabase.taskstatusenum.Waiting;
                        task.ErrorCode = 0;
                    }

                }
            }

            // Raised outside the lock, and raised even when neither status nor error code changed.
            this.FireTaskModified(task);

            // Propagation runs only for non-macro tasks; the macro's own ChangeTaskStatus call
            // from UpdateMacroTaskStatus stops here, which ends the recursion after one level.
            if (task.Type != TaskQueueDatabase.tasktypeenum.Macro)
            {
                TaskQueueDatabase.tabletypeTaskTableTask macro = this.FindMacroTaskOf(task);
                if (macro != null)
                {
                    this.UpdateMacroTaskStatus(macro);
                }
            }

        }

        #endregion

        #region Table definition

        #region Table

        /// <summary>
        /// Task Definition table.
        /// </summary>
        public TaskQueueDatabase.tabletypeTaskTable Tasks
        {
            get { return taskTable; }
            // The setter points the table's Table property at the table itself and registers it
            // with the schema's missing-entry delegate, so it behaves like the tables Register
            // builds; if set before Register, that delegate is null. The assignment does not take
            // syncRoot.
            set
            {
                taskTable = value;
                taskTable.Table = taskTable;
                taskTable.Register(missingEntry);
            }
        }

        /// <summary>
        /// Task Information table.
        /// </summary>
        public TaskQueueDatabase.tabletypeInfoTable TaskInfos
        {
            get { return taskInfoTable; }
            // Same setter steps as Tasks, for the information table.
            set
            {
                taskInfoTable = value;
                taskInfoTable.Table = taskInfoTable;
                taskInfoTable.Register(missingEntry);
            }
        }

        /// <summary>
        /// Task Parameters table.
        /// </summary>
        public TaskQueueDatabase.tabletypeParamTable TaskParams
        {
            get { return taskParamTable; }
            // Same setter steps as Tasks, for the parameter table.
            set
            {
                taskParamTable = value;
                taskParamTable.Table = taskParamTable;
                taskParamTable.Register(missingEntry);
            }
        }

        /// <summary>
        /// Task Dependencies table.
        /// </summary>
        public TaskQueueDatabase.tabletypeDependencyTable TaskDependencies
        {
            get { return taskDependencyTable; }
            // Same setter steps as Tasks, for the dependency table.
            set
            {
                taskDependencyTable = value;
                taskDependencyTable.Table = taskDependencyTable;
                taskDependencyTable.Register(missingEntry);
            }
        }

        #endregion

        #region FindEntity

        public TaskQueueDatabase.tabletypeTaskTableTask FindTask(string taskId)
        {
            // The string is parsed before any lookup; null or malformed text throws from the Guid
            // constructor.
            return FindTask(new Guid(taskId));
        }

        public TaskQueueDatabase.tabletypeTaskTableTask FindTask(Guid taskId)
        {
            TaskQueueDatabase.tabletypeTaskTableTask task;
            lock (this.syncRoot)
            {
                // Returns the live row from the table, so later changes to it, as ChangeTaskStatus
                // makes, are seen by every holder of the row.
                task = taskTable.FindById(taskId);
            }
            return task;
        }

        /// <summary>
        /// Does a TaskEntity with this id exists in the schema?
        /// </summary>
        public Boolean Exists(TaskQueueDatabase.tabletypeTaskTableTask task)
        {
            // Looks up by task.Key, so a null task throws here.
            return Exists(task.Key);
        }

        /// <summary>
        /// Does a TaskEntity with this id exists in the schema?
        /// </summary>
        public Boolean Exists(Guid taskId)
        {
            Boolean exist;
            lock (this.syncRoot)
            {
                exist = taskTable.Exists(taskId);
            }
            return exist;
        }

        /// <summary>
        /// Finds the  TaskInfo object within this table by its Id.
        /// </summary>
        public TaskQueueDatabase.tabletypeInfoTableInfo FindTaskInfo(Guid taskId)
        {
            TaskQueueDatabase.tabletypeInfoTableInfo taskInfo;
            lock (this.syncRoot)
            {
                taskInfo = taskInfoTable.FindById(taskId);
            }
            return taskInfo;
        }

        /// <summary>
        /// Finds the  TaskInfo object within this table by its Id in task dependancies.
        /// </summary>
        public TaskQueueDatabase.tabletypeInfoTableInfo FindTaskInfoByDependencies(TaskQueueDatabase.tabletypeTaskTableTask task)
        {
            TaskQueueDatabase.tabletypeInfoTableInfo taskInfo;

            // If the task has no info row or its Information is null, follows the first parent of
            // each dependency row up to a task with no parents and returns that task's info.
            // Example: C lists parent B, B lists parent A, A lists none: the walk goes C, B, A and
            // returns A's info. Only Parent[0] is followed at each level, and any exception on the
            // way, such as a missing dependency row, yields null.
            taskInfo = FindTaskInfo(task);
            if (taskInfo == null || taskInfo.Information == null)
            {
                try
                {
                    TaskQueueDatabase.tabletypeTaskTableTask temp = task;
                    TaskQueueDatabase.tabletypeDependencyTableDependency taskDet = FindTaskDependency(temp);

                    while (taskDet.Parents.Parent.Count > 0)
                    {
                        temp = FindTask(taskDet.Parents.Parent[0].Key);
                        taskDet = FindTaskDependency(temp);
                    }
                    taskInfo = FindTaskInfo(temp);
                }
                catch
                {
                    taskInfo = null;
                }
            }
            return taskInfo;
        }

        /// <summary>
        /// Finds the  TaskInfo object within this table by its Id.
        /// </summary>
        public TaskQueueDatabase.tabletypeInfoTableInfo FindTaskInfo(TaskQueueDatabase.tabletypeTaskTableTask task)
        {
            TaskQueueDatabase.tabletypeInfoTableInfo taskInfo;
            lock (this.syncRoot)
            {
                // Looks up by the task object rather than by id; the matching rule belongs to the
                // info table.
                taskInfo = taskInfoTable.FindByTask(task);
            }
            return taskInfo;
        }

        /// <summary>
        /// Finds the  Task Parameters object within this table by its Task id.
        /// </summary>
        public TaskQueueDatabase.pluginparamtype FindTaskParams(TaskQueueDatabase.tabletypeTaskTableTask task)
        {
            TaskQueueDatabase.pluginparamtype taskParam;
            lock (this.syncRoot)
            {
                taskParam = taskParamTable.FindByTask(task);
            }
            return taskParam;
        }

        /// <summary>
        /// Finds the  Task Dependencies object within this table by its Task id.
        /// </summary>
        public TaskQueueDatabase.tabletypeDependencyTableDependency FindTaskDependency(TaskQueueDatabase.tabletypeTaskTableTask task)
        {
            TaskQueueDatabase.tabletypeDependencyTableDependency taskDependency;
            lock (this.syncRoot)
            {
                taskDependency = taskDependencyTable.FindByTask(task);
            }
            return taskDependency;
        }

        #endregion



        /// <summary>
        /// Find all tasks by type/status/priority.
        /// </summary>
        public List<TaskQueueDatabase.tabletypeTaskTableTask> FindAllTasks(TaskQueueDatabase.tasktypeenum taskType, TaskQueueDatabase.taskstatusenum taskStatus, TaskQueueDatabase.taskpriorityenum taskPriority, TaskSortOrder sortOrder)
        {
            List<TaskQueueDatabase.tabletypeTaskTableTask> taskListResult = new List<TaskQueueDatabase.tabletypeTaskTableTask>();

            // Sorting stays inside the lock; the lookups inside SortTaskByPriority take syncRoot
            // again on the same thread, which the lock allows.
            lock (this.syncRoot)
            {
                taskListResult.AddRange(taskTable.Tasks.FindAll(
                                delegate(TaskQueueDatabase.tabletypeTaskTableTask t)
                                {
                                    // Type matches when it shares at least one flag with taskType,
                                    // Unknown excluded; status and priority must lie within their
                                    // masks, since (value & mask) == value holds only when every
                                    // set bit of value is also set in mask. Example: taskStatus
                                    // Waiting|Working keeps Waiting and Working tasks and drops
                                    // Done ones.
                                    if ((t.Type != TaskQueueDatabase.tasktypeenum.Unknown)
                                    && ((t.Type & taskType) != 0)
                                    && ((t.Status & taskStatus) == t.Status)
                                    && ((taskPriority & t.PriorityLevel) == t.PriorityLevel))
                                        return true;
                                    return false;
                                }));

                // Priority orders by dependency groups (see SortTaskByPriority); CreationTimeDesc
                // puts the newest Date first; any other value keeps table order. The list is new
                // but holds the live rows.
                if (sortOrder == TaskSortOrder.Priority)
                    this.SortTaskByPriority(taskListResult);
                else if (sortOrder == TaskSortOrder.CreationTimeDesc)
                    taskListResult.Sort((a, b) => b.Date.CompareTo(a.Date));
            }

            return taskListResult;
        }

        /// <summary>
        /// Find all tasks by type/status.
        /// </summary>
        public List<TaskQueueDatabase.tabletypeTaskTableTask> FindAllTasks(TaskQueueDatabase.tasktypeenum taskType, TaskQueueDatabase.taskstatusenum taskStatus)
        {
            // Shortcut with priority mask All and no sorting.
            return this.FindAllTasks(taskType, taskStatus, TaskQueueDatabase.taskpriorityenum.All, TaskSortOrder.None);
        }

        public int CountPendingTasks(TaskQueueDatabase.tasktypeenum taskType, TaskQueueDatabase.taskstatusenum taskStatus)
        {
            int count;
            lock (this.syncRoot)
            {
                // Counting is delegated to the task table's own type and status matching.
                count = taskTable.CountTaskByTypeStatus(taskType, taskStatus);
            }
            return count;
        }

        /// <summary>
        /// Appends every ancestor key depth-first: each parent, then that parent's ancestors,
        /// before the next parent. Example: C lists B and B lists A, so deps becomes [B, A]; with C
        /// listing A and B, and B listing A, deps becomes [A, B, A]. An unknown id or a null
        /// dependency lookup adds nothing.
        /// </summary>
        public void FillTaskDependency(Guid taskId, List<Guid> deps)
        {
            TaskQueueDatabase.tabletypeTaskTableTask task;
            TaskQueueDatabase.tabletypeDependencyTableDependency taskDependency;

            task = this.FindTask(taskId);
            if (task != null)
            {
                taskDependency = this.FindTaskDependency(task);
                if (taskDependency != null && taskDependency.Parents != null)
                {
                    foreach (TaskQueueDatabase.taskcollectionParent parentTask in taskDependency.Parents.Parent)
                    {
                        deps.Add(parentTask.Key);
                        this.FillTaskDependency(parentTask.Key, deps);
                    }
                }
            }
        }

        /// <summary>
        /// This returns the first macro whose parents include the given task, or null. A macro with
        /// no dependency entry is passed over; other lookup errors are swallowed and give null.
        /// </summary>
        public TaskQueueDatabase.tabletypeTaskTableTask FindMacroTaskOf(TaskQueueDatabase.tabletypeTaskTableTask task)
        {
            TaskQueueDatabase.tabletypeTaskTableTask macroTask = null;

            List<TaskQueueDatabase.tabletypeTaskTableTask> macroList;
            TaskQueueDatabase.tabletypeDependencyTableDependency taskDependency;

            try
            {
                // Scans every macro of any status, unsorted, doing one dependency lookup per
                // macro; parents are matched to the task by Uid.
                macroList = this.FindAllTasks(TaskQueueDatabase.tasktypeenum.Macro, TaskQueueDatabase.taskstatusenum.All);

                foreach (TaskQueueDatabase.tabletypeTaskTableTask taskMacro in macroList)
                {
                    taskDependency = this.FindTaskDependency(taskMacro);
                    // A macro without a dependency entry holds no parent: the search goes on.
                    if (taskDependency == null || taskDependency.Parents == null)
                        continue;

                    foreach (TaskQueueDatabase.taskcollectionParent parentTask in taskDependency.Parents.Parent)
                    {
                        if (parentTask.Uid == task.Uid)
                        {
                            macroTask = taskMacro;
                            break;
                        }
                    }
                    if (macroTask != null)
                        break;
                }
            }
            catch
            {
            }

            return macroTask;
        }

        private void SortTaskByPriority(List<TaskQueueDatabase.tabletypeTaskTableTask> tasks)
        {
            //Inversion list with LIFO order.
            List<TaskQueueDatabase.tabletypeTaskTableTask> tmp = new List<TaskQueueDatabase.tabletypeTaskTableTask>();
            // Works on a reversed copy so later tasks are visited first. A visited task not
            // already recorded as an ancestor becomes a group head, and its full ancestor list
            // from FillTaskDependency is recorded; its ancestors then never become heads. Example:
            // input [A, B, C] where C lists B and B lists A: reversed [C, B, A], C is the head
            // with [B, A], and B and A are skipped.
            tmp.AddRange(tasks.ToArray());
            tmp.Reverse();

            //Group tasks with the same dependencies.
            List<Guid> dependenciesList = new List<Guid>();
            List<TaskQueueDatabase.tabletypeTaskTableTask> taskListWithoutDependencies = new List<TaskQueueDatabase.tabletypeTaskTableTask>();
            Dictionary<Guid, List<Guid>> taskDependencies = new Dictionary<Guid, List<Guid>>();

            foreach (TaskQueueDatabase.tabletypeTaskTableTask task in tmp)
            {
                if (!dependenciesList.Contains(task.Key))
                {
                    taskListWithoutDependencies.Add(task);
                    List<Guid> deps = new List<Guid>();
                    this.FillTaskDependency(task.Key, deps);
                    dependenciesList.AddRange(deps);
                    taskDependencies.Add(task.Key, deps);
                }
            }

            //sort tasks by priority : high-medium-low
            // if priority is the same then compare date
            taskListWithoutDependencies.Sort(delegate(TaskQueueDatabase.tabletypeTaskTableTask t1, TaskQueueDatabase.tabletypeTaskTableTask t2)
             {
                 // Heads sort by ascending PriorityLevel value, with ties broken by ascending Date
                 // so the older head comes first.
                 if (t1.PriorityLevel == t2.PriorityLevel)
                     return t1.Date.CompareTo(t2.Date);
                 return t1.PriorityLevel.CompareTo(t2.PriorityLevel);
             });

            //set new task list by taking care of the dependencies
            tmp.Clear();
            // Rebuilds the list head by head: for each head in sorted order, every task of the
            // original order that is the head or one of its recorded ancestors is appended,
            // keeping original order. Continuing the example, head C collects A, B and C in that
            // order, so ancestors precede the tasks that depend on them. Ancestors absent from the
            // input are not added.
            tmp.AddRange(tasks.ToArray());
            tasks.Clear();
            foreach (TaskQueueDatabase.tabletypeTaskTableTask task in taskListWithoutDependencies)
            {
                foreach (TaskQueueDatabase.tabletypeTaskTableTask t in tmp)
                {
                    Boolean find = false;
                    find |= (t.Key == task.Key);
                    find |= taskDependencies[task.Key].Contains(t.Key);
                    if (find)
                        tasks.Add(t);
                }
            }


        }

        private bool IsTaskDependenciesDone(TaskQueueDatabase.tabletypeTaskTableTask task)
        {
            // Ready when the task has no dependency row, or every parent is found and Done; a
            // parent missing from the table makes the task not ready.
            TaskQueueDatabase.tabletypeDependencyTableDependency dependencies = FindTaskDependency(task);
            if (dependencies != null && dependencies.Parents != null)
            {
                foreach (TaskQueueDatabase.taskcollectionParent guid in dependencies.Parents.Parent)
                {
                    TaskQueueDatabase.tabletypeTaskTableTask t = this.FindTask(guid.Uid);
                    if (t == null || t.Status != TaskQueueDatabase.taskstatusenum.Done)
                        return false;
                }
            }

            return true;
        }

        public Guid FindNextTask(TaskQueueDatabase.tasktypeenum taskType, TaskQueueDatabase.taskstatusenum taskStatus)
        {
            // Each tier is queried with one priority level as mask and sorted with
            // SortTaskByPriority, and the first task whose parents are all Done wins; a lower tier
            // is read only when no higher-tier task is ready. Within a tier the grouping puts
            // ancestors before their descendants. Guid.Empty means no ready task or an exception,
            // which is traced and printed. The chosen task's status is not changed here.
            TaskQueueDatabase.tabletypeTaskTableTask task = null;
            List<TaskQueueDatabase.tabletypeTaskTableTask> tasks;

            try
            {
                // Search task prioity in the following order : High, Medium, Low
                tasks = this.FindAllTasks(taskType, taskStatus, TaskQueueDatabase.taskpriorityenum.High, TaskSortOrder.Priority);
                task = tasks.Find(delegate(TaskQueueDatabase.tabletypeTaskTableTask t) { return this.IsTaskDependenciesDone(t); });
                if (task == null)
                {
                    tasks = this.FindAllTasks(taskType, taskStatus, TaskQueueDatabase.taskpriorityenum.Medium, TaskSortOrder.Priority);
                    task = tasks.Find(delegate(TaskQueueDatabase.tabletypeTaskTableTask t) { return this.IsTaskDependenciesDone(t); });
                    if (task == null)
                    {
                        tasks = this.FindAllTasks(taskType, taskStatus, TaskQueueDatabase.taskpriorityenum.Low, TaskSortOrder.Priority);
                        task = tasks.Find(delegate(TaskQueueDatabase.tabletypeTaskTableTask t) { return this.IsTaskDependenciesDone(t); });
                    }
                }

            }
            catch (Exception exe)
            {
                TraceLog.WriteCritical((int)MessageId.FatalError, (int)Verbose.V1, "TaskQueueSchema: TaskException", string.Format("Catch  an exception: {0}", exe.Message));
                Console.WriteLine(exe.Message);
            }

            if (task == null)
                return Guid.Empty;

            return task.Key;
           
        }

        public Boolean CorrectStatus()
        {
            // Turns every Working task back into Waiting and reports whether there was any.
            // Example: statuses [Working, Done, Working] become [Waiting, Done, Waiting] and true
            // is returned. No event fires, and NbAttempts and ModifiedDate are left as they are.
            Boolean ret = false;
            lock (this.syncRoot)
            {
                taskTable.Tasks.ForEach((t) => { ret |= (t.Status == TaskQueueDatabase.taskstatusenum.Working); if (t.Status == TaskQueueDatabase.taskstatusenum.Working)t.Status = TaskQueueDatabase.taskstatusenum.Waiting; });
            }
            return ret;
        }

        public void UpdateMacroTaskStatus(TaskQueueDatabase.tabletypeTaskTableTask task)
        {
            if (task == null)
                return;

            if (task.Type != TaskQueueDatabase.tasktypeenum.Macro)
                return;

            // Folds the parents' statuses into one, starting from Unknown with error 0: a missing
            // parent gives Error with -1 and stops; Working is taken and stops; Unknown, Canceled,
            // Error and Deleted override what was found so far; Waiting overrides only Unknown or
            // Done; Done is taken only while nothing else was found. No parents leaves Unknown.
            TaskQueueDatabase.taskstatusenum newStatus = TaskQueueDatabase.taskstatusenum.Unknown;
            int error = 0;
            TaskQueueDatabase.tabletypeDependencyTableDependency dependencies = FindTaskDependency(task);
            if (dependencies != null && dependencies.Parents != null)
            {
                foreach (TaskQueueDatabase.taskcollectionParent guid in dependencies.Parents.Parent)
                {
                    TaskQueueDatabase.tabletypeTaskTableTask t = this.FindTask(guid.Uid);
                    Boolean stop = false;
                    if (t == null)
                    {
                        newStatus = TaskQueueDatabase.taskstatusenum.Error;
                        error = -1;
                        stop = true;
                    }
                    else
                    {
                        switch (t.Status)
                        {
                            case TaskQueueDatabase.taskstatusenum.Unknown:
                            case TaskQueueDatabase.taskstatusenum.Canceled:
                            case TaskQueueDatabase.taskstatusenum.Error:
                            case TaskQueueDatabase.taskstatusenum.Deleted:
                                if (TaskQueueDatabase.taskstatusenum.Working == newStatus)
                                    break;
                                newStatus = t.Status;
                                error = t.ErrorCode;
                                break;
                            case TaskQueueDatabase.taskstatusenum.Waiting:
                                // Example: parents [Done, Waiting, Done] give Waiting; [Done,
                                // Error with code 5, Waiting] give Error with 5, since Waiting
                                // does not override Error; [Error, Working] give Working.
                                if (newStatus != TaskQueueDatabase.taskstatusenum.Unknown && newStatus != TaskQueueDatabase.taskstatusenum.Done)
                                    break;
                                newStatus = t.Status;
                                error = t.ErrorCode;
                                break;
                            case TaskQueueDatabase.taskstatusenum.Working:
                                newStatus = t.Status;
                                error = t.ErrorCode;
                                stop = true;
                                break;
                            case TaskQueueDatabase.taskstatusenum.Done:
                                if (newStatus == TaskQueueDatabase.taskstatusenum.Unknown)
                                {
                                    newStatus = t.Status;
                                    error = t.ErrorCode;
                                }
                                break;
                            default:
                                break;
                        }
                    }

                    if (stop == true)
                        break;
                }
            }
            // Written through ChangeTaskStatus, which for a macro skips attempt counting and
            // further macro propagation, and fires TaskModified for the macro.
            this.ChangeTaskStatus(task.Key, newStatus, error);
        }

        public void RemovePrivateTaskOutput(Guid taskId)
        {
            // Deletes the output directory named by the task's parameters, with its contents, for
            // every task type but Publication. An unknown task or a missing parameter row does
            // nothing, and an exception from the directory check or delete is swallowed, so a
            // failed delete is not reported.
            TaskQueueDatabase.tabletypeTaskTableTask task = this.FindTask(taskId);

            if (task != null)
            {
                if (task.Type != TaskQueueDatabase.tasktypeenum.Publication)
                {
                    TaskQueueDatabase.pluginparamtype param = this.FindTaskParams(task);
                    if (param != null)
                    {
                        try
                        {
                            if (Directory.Exists(param.Output.FullName))
                                Directory.Delete(param.Output.FullName, true);
                        }
                        catch
                        {
                        }
                    }
                }
            }

        }    
        #endregion
    }
}
