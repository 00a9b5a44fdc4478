/*
 * Persists a TaskQueueSchema as XML files and restores it. The task table is one file named from
 * the prefix plus the table's type name. Info, parameter and dependency rows are each one file per
 * task, kept in a subdirectory named after the matching table type. The public Save and Load
 * overloads take schema.SyncRoot and then call the Safe helpers, which assume the lock is already
 * held. LoadAll clears the schema, reads the task table, loads rows for each non-deleted task,
 * prunes stale tasks and their dependencies, and then writes everything back.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;

using TaskQueueDatabase;
using TaskQueue.Common.Utils;
using TaskQueue.Core;
using TaskQueue.Utils;


namespace TaskQueue.Database
{

    // xml serialization of the task queue tables
    public class TaskQueueSchemaSerializer
    {

        /// <summary>
        /// Each named value is a single bit, so selections combine with |, and All = 15 is the
        /// union of the four. Every save and load step tests its own bit with (tables &amp; bit) ==
        /// bit, so TaskInfo | TaskParams (6) touches those two tables and nothing else.
        /// </summary>
        [Flags]
        public enum TableName : byte
        {
            None = 0, Task = 1, TaskInfo = 2, TaskParams = 4, TaskDependencies = 8, All = 15
        }

        private static string GetTableFileName(string path, string prefix, object table)
        {
            // The name comes from the runtime type of the table object, not a fixed string. For
            // example, prefix "db_" and a tabletypeTaskTable give "db_tabletypeTaskTable.xml"
            // under path. Because GetType is called, table must not be null.
            return Path.Combine(path, String.Format("{0}{1}.xml", prefix, table.GetType().Name));
        }

        //just only one task
        public static void Save(string path, string prefix, TaskQueueSchema schema, Guid taskId, TableName tables)
        {
            // A single id is wrapped in a list so it goes through the list overload, which is
            // where the lock is taken.
            List<Guid> tasks = new List<Guid>();
            tasks.Add(taskId);

            TaskQueueSchemaSerializer.Save(path, prefix, schema, tasks, tables);
        }

        //just some tasks
        public static void Save(string path, string prefix, TaskQueueSchema schema, List<Guid> tasks, TableName tables)
        {
            // Holding SyncRoot keeps the schema's collections stable while SafeSave enumerates
            // them. The Safe helpers take no lock of their own.
            lock (schema.SyncRoot)
            {
                SafeSave(path, prefix, schema, tasks, tables);
            }
        }

        private static void SafeSave(string path, string prefix, TaskQueueSchema schema, List<Guid> tasks, TableName tables)
        {
            // The dictionary is used as a set for fast membership tests against the requested ids,
            // and only its keys are consulted. Add throws ArgumentException if the same Guid
            // appears twice in tasks.
            Dictionary<Guid, Boolean> dic = new Dictionary<Guid, bool>();
            foreach (Guid guid in tasks)
            {
                dic.Add(guid, true);
            }

            // The task table itself is not written here. Only the three per-task tables are
            // written, each gated by its own bit in tables.
            SafeSaveTaskInfo(path, schema, tables, dic);
            SafeSaveTaskParam(path, schema, tables, dic);
            SafeSaveTaskDependency(path, schema, tables, dic);
        }

        private static void SafeSaveTaskInfo(string path, TaskQueueSchema schema, TableName tables, Dictionary<System.Guid, bool> dic)
        {
            // The directory is created even when the TaskInfo bit is clear, so after any save all
            // three table directories exist.
            DirectoryInfo dir = new DirectoryInfo(Path.Combine(path, typeof(tabletypeInfoTable).Name));
            if (!dir.Exists)
            {
                dir.Create();
            }

            if (TableName.TaskInfo == (tables & TableName.TaskInfo))
            {
                string file;
                foreach (tabletypeInfoTableInfo info in schema.TaskInfos.Info)
                {
                    // Only rows whose Key is among the requested ids are written, and the file is
                    // named after the row's Uid.
                    if (dic.ContainsKey(info.Key))
                    {
                        file = Path.Combine(dir.FullName, String.Format("{0}.xml", info.Uid));
                        // Only the Information part of the row is serialized. SafeLoad rebuilds
                        // the row around it and sets Uid from the file's Guid.
                        SafeTableSerializer<tabletypeInfoTableInfoDicomInformation>.SaveXml(file, info.Information);
                    }
                }
            }
        }

        private static void SafeSaveTaskParam(string path, TaskQueueSchema schema, TableName tables, Dictionary<System.Guid, bool> dic)
        {
            DirectoryInfo dir = new DirectoryInfo(Path.Combine(path, typeof(tabletypeParamTable).Name));
            if (!dir.Exists)
            {
                dir.Create();
            }

            if (TableName.TaskParams == (tables & TableName.TaskParams))
            {
                string file;
                foreach (pluginparamtype param in schema.TaskParams.Param)
                {
                    if (dic.ContainsKey(param.Key))
                    {
                        file = Path.Combine(dir.FullName, String.Format("{0}.xml", param.Uid));
                        // Unlike task info, the whole parameter object is serialized.
                        SafeTableSerializer<pluginparamtype>.SaveXml(file, param);
                    }
                }
            }
        }

        private static void SafeSaveTaskDependency(string path, TaskQueueSchema schema, TableName tables, Dictionary<System.Guid, bool> dic)
        {
            DirectoryInfo dir = new DirectoryInfo(Path.Combine(path, typeof(tabletypeDependencyTable).Name));
            if (!dir.Exists)
            {
                dir.Create();
            }

            if (TableName.TaskDependencies == (tables & TableName.TaskDependencies))
            {
                string file;
                foreach (tabletypeDependencyTableDependency dependency in schema.TaskDependencies.Dependency)
                {
                    if (dic.ContainsKey(dependency.Key))
                    {
                        file = Path.Combine(dir.FullName, String.Format("{0}.xml", dependency.Uid));
                        // The whole dependency row is serialized, one file per Uid.
                        SafeTableSerializer<tabletypeDependencyTableDependency>.SaveXml(file, dependency);
                    }
                }
            }
        }

        /// <summary>
        /// save a table or all table to xml file
        /// </summary>
        public static void Save(string path, string prefix, TaskQueueSchema schema, TableName tables)
        {
            // The path is computed before the lock, from the type of the current schema.Tasks
            // object.
            FileInfo tablefile = new FileInfo(GetTableFileName(path, prefix, schema.Tasks));

            lock (schema.SyncRoot)
            {
                // The task table file is rewritten only when the Task bit is set.
                if (TableName.Task == (tables & TableName.Task))
                {
                    SafeTableSerializer<tabletypeTaskTable>.SaveXml(tablefile.FullName, schema.Tasks);
                }

                // Every task key in the table is collected, so SafeSave writes rows for all tasks
                // using the same table flags. Duplicate keys in the task table would make SafeSave
                // throw.
                List<Guid> tasks = new List<Guid>();
                foreach (tabletypeTaskTableTask task in schema.Tasks.Tasks)
                {
                    tasks.Add(task.Key);
                }

                SafeSave(path, prefix, schema, tasks, tables);
            }
        }

        //just only one task
        public static void Load(string path, string prefix, TaskQueueSchema schema, Guid taskId, TableName tables)
        {
            List<Guid> tasks = new List<Guid>();
            tasks.Add(taskId);

            TaskQueueSchemaSerializer.Load(path, prefix, schema, tasks, tables);
        }

        public static void Load(string path, string prefix, TaskQueueSchema schema, List<Guid> tasks, TableName tables)
        {
            lock (schema.SyncRoot)
            {
                SafeLoad(path, prefix, schema, tasks, tables);
            }
        }

        /// <summary>
        /// Missing table directories are created first. Then each requested id is read back from
        /// "&lt;guid&gt;.xml" in the directory of each selected table. A missing or unreadable file
        /// surfaces as whatever the serializer throws, and LoadAll catches that per task.
        /// </summary>
        private static void SafeLoad(string path, string prefix, TaskQueueSchema schema, List<Guid> tasks, TableName tables)
        {
            //check/create directories
            TableName created = TableName.None;
            {
                DirectoryInfo dir = new DirectoryInfo(Path.Combine(path, typeof(tabletypeInfoTable).Name));
                if (!dir.Exists)
                {
                    created |= TableName.TaskInfo;
                    dir.Create();
                }
            }
            {
                DirectoryInfo dir = new DirectoryInfo(Path.Combine(path, typeof(tabletypeParamTable).Name));
                if (!dir.Exists)
                {
                    created |= TableName.TaskParams;
                    dir.Create();
                }
            }
            {
                DirectoryInfo dir = new DirectoryInfo(Path.Combine(path, typeof(tabletypeDependencyTable).Name));
                if (!dir.Exists)
                {
                    created |= TableName.TaskDependencies;
                    dir.Create();
                }
            }
            if (created != TableName.None)
            {
                // Because TableName is a Flags enum, created formats as a list of names, for
                // example "Tables: TaskInfo, TaskParams".
                TraceLog.WriteInformation((int)MessageId.TableCreated, (int)Verbose.V2, "Tables Created", String.Format("Tables: {0}", created));
            }

            Dictionary<Guid, Boolean> dic = new Dictionary<Guid, bool>();
            foreach (Guid guid in tasks)
            {
                dic.Add(guid, true);
            }

            string file;
            DirectoryInfo dirInfo;

            tabletypeInfoTableInfo info;

            pluginparamtype param;

            tabletypeDependencyTableDependency dependency;

            //for each task
            foreach (Guid guid in tasks)
            {
                //Task Info
                if (TableName.TaskInfo == (tables & TableName.TaskInfo))
                {
                    dirInfo = new DirectoryInfo(Path.Combine(path, typeof(tabletypeInfoTable).Name));
                    file = Path.Combine(dirInfo.FullName, String.Format("{0}.xml", guid));

                    // A fresh row is built because the file holds only the Information part. Its
                    // Uid is set from the Guid used to name the file.
                    info = new tabletypeInfoTableInfo();
                    info.Uid = guid.ToString();
                    info.Information = SafeTableSerializer<tabletypeInfoTableInfoDicomInformation>.LoadXml(file);

                    schema.TaskInfos.Add(info);
                }

                //Task Parameters
                if (TableName.TaskParams == (tables & TableName.TaskParams))
                {
                    dirInfo = new DirectoryInfo(Path.Combine(path, typeof(tabletypeParamTable).Name));
                    file = Path.Combine(dirInfo.FullName, String.Format("{0}.xml", guid));

                    param = SafeTableSerializer<pluginparamtype>.LoadXml(file);
                    // Uid is overwritten after deserialization, so the file name, not the file
                    // content, decides which task the row belongs to.
                    param.Uid = guid.ToString();

                    schema.TaskParams.Add(param);
                }

                //Task Dependencies
                if (TableName.TaskDependencies == (tables & TableName.TaskDependencies))
                {
                    dirInfo = new DirectoryInfo(Path.Combine(path, typeof(tabletypeDependencyTable).Name));
                    file = Path.Combine(dirInfo.FullName, String.Format("{0}.xml", guid));

                    dependency = SafeTableSerializer<tabletypeDependencyTableDependency>.LoadXml(file);
                    dependency.Uid = guid.ToString();

                    schema.TaskDependencies.Add(dependency);

                }
            }
        }

        /// <summary>
        /// load all tables from xml files
        /// </summary>
        public static TaskQueueSchema LoadAll(TaskQueueSchema schema, string path, string prefix)
        {
            TraceLog.WriteInformation((int)MessageId.TableLoad, (int)Verbose.V1, "TaskQueueSchema:Load", "Start loading database");

            // The schema is cleared first so a repeated LoadAll does not add rows a second time.
            schema.Clear();


            FileInfo tablefile = new FileInfo(GetTableFileName(path, prefix, schema.Tasks));
            // When no task table file exists, the empty task table is written out so the LoadXml
            // below always has a file to read.
            if (!tablefile.Exists)
            {
                TaskQueueSchemaSerializer.Save(path, prefix, schema, TableName.Task);
            }

            lock (schema.SyncRoot)
            {
                // A null table aborts the whole load with an exception. Per-task row failures
                // below do not abort it.
                tabletypeTaskTable table = SafeTableSerializer<tabletypeTaskTable>.LoadXml(tablefile.FullName);
                if (table == null)
                {
                    throw new ApplicationException("Invalid Task Table from xml file");
                }

                schema.Tasks = table;
                schema.CorrectStatus();

                foreach (tabletypeTaskTableTask task in schema.Tasks.Tasks)
                {

                    {
                        // Deleted tasks get no rows loaded, since the cleanup below always trashes
                        // them.
                        if (task.Status != taskstatusenum.Deleted)
                        {
                            // Each table is loaded in its own try block, so one failure does not
                            // block the others. A failure for dependencies or parameters logs an
                            // error and sets the task's status to Error.
                            try
                            {
                                TaskQueueSchemaSerializer.Load(path, prefix, schema, task.Key, TableName.TaskDependencies);
                            }
                            catch
                            {
                                TraceLog.WriteError((int)MessageId.TableLoad, (int)Verbose.V0, "TaskQueueSchema loading", String.Format("Failed to load TaskDependencies for task {0}", task.Key.ToString()));
                                schema.ChangeTaskStatus(task.Key, taskstatusenum.Error, (int)MessageId.TableLoad);                               
                            }

                            try
                            {
                                TaskQueueSchemaSerializer.Load(path, prefix, schema, task.Key, TableName.TaskParams);
                            }
                            catch
                            {
                                TraceLog.WriteError((int)MessageId.TableLoad, (int)Verbose.V0, "TaskQueueSchema loading", String.Format("Failed to load TaskParams for task {0}", task.Key.ToString()));
                                schema.ChangeTaskStatus(task.Key, taskstatusenum.Error, (int)MessageId.TableLoad);
                            }

                            // Failures loading task info are ignored without a log entry or a
                            // status change.
                            try
                            {
                                TaskQueueSchemaSerializer.Load(path, prefix, schema, task.Key, TableName.TaskInfo);
                            }
                            catch
                            {
                            }

                        }
                    }
                }

                //CleanUp old tasks
                {
                    List<Guid> trash = new List<Guid>();
                    /*
                     * Some tasks are eligible to be cleaned up, so we remove them from memory
                     * Status other than waiting after 2 days
                     * Status deleted => immediatly
                     */

                    foreach (tabletypeTaskTableTask task in schema.Tasks.Tasks)
                    {
                        // Age is measured from task.Date to local DateTime.Now. For example, an
                        // Error task dated three days ago gives TotalDays 3 > 2 and is trashed. A
                        // Waiting task is never trashed for age.
                        if (task.Status != taskstatusenum.Waiting)
                        {
                            TimeSpan delta = DateTime.Now - task.Date;

                            if (delta.TotalDays > 2)
                            {
                                trash.Add(task.Key);
                            }
                        }
                        // Deleted tasks are trashed regardless of age. The Contains check prevents
                        // a second entry when a task is both old and deleted.
                        if (taskstatusenum.Deleted == task.Status)
                        {
                            if (!trash.Contains(task.Key))
                            {
                                trash.Add(task.Key);
                            }
                        }
                    }

                    //check dependent task to also remove
                    List<Guid> removed = new List<Guid>();
                    // The dependency loop enumerates this copy because trash grows inside it. Only
                    // the first level is expanded: tasks added there are not searched for their
                    // own dependencies.
                    removed.AddRange(trash);
                    
                    foreach (Guid uid in removed)
                    {
                        List<Guid> dependence = new List<Guid>();
                        schema.FillTaskDependency(uid, dependence);

                        foreach (Guid g in dependence)
                        {
                            // Ids already trashed, or not present in the schema, are skipped, so
                            // each id appears in trash at most once.
                            if (!trash.Contains(g) && schema.Exists(g))
                            {
                                trash.Add(g);
                            }
                        }
                    }

                    // Cleanup runs while SyncRoot is still held. The Save it calls takes the same
                    // lock again, which C# Monitor locks allow on the same thread.
                    CleanUp(schema, path, prefix, trash);
                }
            }

            // After pruning, this Save rewrites the task table and every remaining task's row
            // files. It runs outside this lock and takes SyncRoot itself.
            TaskQueueSchemaSerializer.Save(path, prefix, schema, TableName.All);

            int countmacro = schema.CountPendingTasks(tasktypeenum.Macro, taskstatusenum.All);
            int countplugin = schema.CountPendingTasks(tasktypeenum.Plugin, taskstatusenum.All);
            TraceLog.WriteInformation((int)MessageId.TableLoad, (int)Verbose.V1, "TaskQueueSchema:Load", String.Format("Schema loaded: {0} macro task(s), {1} plugin task(s)", countmacro, countplugin));

            return schema;
        }


        /// <summary>
        /// Removes each trashed task's private output and its info, parameter and dependency files,
        /// then removes the tasks from the table and rewrites the task table file. An empty list
        /// returns before any disk or schema change.
        /// </summary>
        private static void CleanUp(TaskQueueSchema schema, string path, string prefix, List<System.Guid> trash)
        {
            if (trash.Count == 0)
                return;

            foreach (Guid t in trash)
            {
                string fileName = String.Empty;

                schema.RemovePrivateTaskOutput(t);

                {
                    // The entry file name helpers create the table directory if it is missing,
                    // even though the file is about to be removed.
                    fileName = GetTaskInfoEntryFileName(path, t);

                    SafeTableSerializer<tabletypeInfoTableInfoDicomInformation>.RemoveEntryAndBackup(fileName);
                }

                {
                    fileName = GetTaskParamEntryFileName(path, t);

                    SafeTableSerializer<pluginparamtype>.RemoveEntryAndBackup(fileName);
                }

                {
                    fileName = GetTaskDependencyEntryFileName(path, t);

                    SafeTableSerializer<tabletypeDependencyTableDependency>.RemoveEntryAndBackup(fileName);
                }
            }

            // The rows are dropped from the table only after their files are handled. The
            // rewritten task table then no longer lists the trashed tasks.
            schema.Tasks.Remove(trash);
            TaskQueueSchemaSerializer.Save(path, prefix, schema, TableName.Task);
        }

        /// <summary>
        /// Returns the full path of the task info directory, creating it first if needed. The two
        /// helpers below do the same for parameters and dependencies.
        /// </summary>
        private static string GetTaskInfoTableDirectory(string path)
        {
            DirectoryInfo dir = new DirectoryInfo(Path.Combine(path, typeof(tabletypeInfoTable).Name));
            if (!dir.Exists)
            {
                dir.Create();
            }
            return dir.FullName;
        }

        private static string GetTaskParamTableDirectory(string path)
        {
            DirectoryInfo dir = new DirectoryInfo(Path.Combine(path, typeof(tabletypeParamTable).Name));
            if (!dir.Exists)
            {
                dir.Create();
            }
            return dir.FullName;
        }

        private static string GetTaskDependencyTableDirectory(string path)
        {
            DirectoryInfo dir = new DirectoryInfo(Path.Combine(path, typeof(tabletypeDependencyTable).Name));
            if (!dir.Exists)
            {
                dir.Create();
            }
            return dir.FullName;
        }

        /// <summary>
        /// The per-task file is "&lt;taskId&gt;.xml", using the Guid's default hyphenated form.
        /// SafeLoad uses the same scheme, so these names match what LoadAll reads.
        /// </summary>
        public static string GetTaskInfoEntryFileName(string path, Guid taskId)
        {
            string taskinfodir = GetTaskInfoTableDirectory(path);
            return Path.Combine(taskinfodir, String.Format("{0}.xml", taskId));
        }

        public static string GetTaskParamEntryFileName(string path, Guid taskId)
        {
            string taskparamdir = GetTaskParamTableDirectory(path);
            return Path.Combine(taskparamdir, String.Format("{0}.xml", taskId));
        }

        public static string GetTaskDependencyEntryFileName(string path, Guid taskId)
        {
            string taskdependencydir = GetTaskDependencyTableDirectory(path);
            return Path.Combine(taskdependencydir, String.Format("{0}.xml", taskId));
        }
    }

    /// <summary>
    /// These are numeric event ids, cast to int when passed to TraceLog. Table-related ids sit in
    /// the 20100 range above the base of 20000.
    /// </summary>
    public enum MessageId
    {
        TaskQueueDatabaseId = 20000,
        FatalError = 20001,
        Tables = 20100,
        TableCreated = 20101,
        TableLoad = 20102,
        TableSave = 20103,
        TableCleanUp = 20104,
    }

    public delegate void TaskCreatedEvent(TaskQueueSchema schema, TaskCreatedEventArgs args);

    public delegate void TaskModifiedEvent(TaskQueueSchema schema, TaskModifiedEventArgs args);

    public enum TaskSortOrder
    {
        None = 0,
        Priority = 1,
        CreationTimeDesc = 2,
    }
}
