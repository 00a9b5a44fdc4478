/*
 * Owns the single static task schema and keeps it in step with the XML database under
 * TaskQueuePath.DatabasePath. Start loads every table from disk. While an instance's handlers are
 * attached, three things happen: a created task saves the task table plus new info, params and
 * dependency containers for it, a modified task saves the tables its event names, and an entry the
 * schema reports missing is loaded from disk for that key. Every load and save passes the empty
 * Prefix.
 */
using System;
using System.IO;

using TaskQueue.Database;
using TaskQueue.Common.Utils;
using TaskQueue.Core;
using MessageId = TaskQueue.Database.MessageId;

using TaskQueueDatabase;

namespace TaskQueue.Services
{
    public class TaskQueueStorage : IService
    {
        public static TaskQueueSchema TaskQueueSchema
        {
            get { return taskQueueSchema; }
        }

        static TaskQueueSchema taskQueueSchema = new TaskQueueSchema();

        TaskQueue.Common.Utils.SafeBoolean isReady = new TaskQueue.Common.Utils.SafeBoolean(false);

        public TaskQueueStorage()
        {
            // Handlers are attached to the static schema each time an instance is built, and Stop
            // takes them off again, so only a running storage saves the changes.
            taskQueueSchema.TaskCreated += new TaskCreatedEvent(OnTaskCreated);
            taskQueueSchema.TaskModified += new TaskModifiedEvent(OnTaskModified);

            taskQueueSchema.Register(new MissingEntryDelegate(OnMissingEntry));
        }

        /// <summary>
        /// Builds a flag set naming which of the three per-task tables reported the missing key,
        /// then loads just that key for those tables from disk.
        /// </summary>
        void OnMissingEntry(ITable table, Guid key)
        {
            TaskQueueSchemaSerializer.TableName tableName = 0;

            if (table == TaskQueueSchema.TaskInfos)
            {
                tableName |= TaskQueueSchemaSerializer.TableName.TaskInfo;
            }

            if (table == TaskQueueSchema.TaskParams)
            {
                tableName |= TaskQueueSchemaSerializer.TableName.TaskParams;
            }

            if (table == TaskQueueSchema.TaskDependencies)
            {
                tableName |= TaskQueueSchemaSerializer.TableName.TaskDependencies;
            }

            Database.TaskQueueSchemaSerializer.Load(TaskQueuePath.DatabasePath, Prefix, TaskQueueSchema, key, tableName);
        }

        /// <summary>
        /// Saves the Task table first, then saves the info, params and dependency entries for the
        /// new id in one call, so each new task gets its per-task containers on disk.
        /// </summary>
        void OnTaskCreated(TaskQueueSchema schema, TaskCreatedEventArgs args)
        {
            Console.WriteLine("Task Created: {0}", args.TaskId);

            // new Task created, Save Task
            Database.TaskQueueSchemaSerializer.Save(TaskQueuePath.DatabasePath, Prefix, taskQueueSchema, TaskQueueSchemaSerializer.TableName.Task);

            // new Task created, create task param and task info container
            TaskQueueSchemaSerializer.TableName tableName = TaskQueueSchemaSerializer.TableName.TaskInfo
                                            | TaskQueueSchemaSerializer.TableName.TaskParams
                                            | TaskQueueSchemaSerializer.TableName.TaskDependencies;

            Database.TaskQueueSchemaSerializer.Save(TaskQueuePath.DatabasePath, Prefix,
                    taskQueueSchema,
                    args.TaskId,
                    tableName);
        }

        /// <summary>
        /// The task is looked up only for the console line; the save writes the tables named in
        /// args.Tables.
        /// </summary>
        void OnTaskModified(TaskQueueSchema schema, TaskModifiedEventArgs args)
        {
            TaskQueueDatabase.tabletypeTaskTableTask t = schema.FindTask(args.TaskId);

            Console.WriteLine("Task Modified: {0} -> {1} ({2})", t.Uid, t.Status, t.ErrorCode);

            // Task Modified, Save Task, plus requested container
            Database.TaskQueueSchemaSerializer.Save(TaskQueuePath.DatabasePath, Prefix, taskQueueSchema, args.Tables);
        }

        public string Prefix
        {
            get { return string.Empty; }
        }

        #region IService Membres

        /// <summary>
        /// If loading throws anything, the whole database directory is deleted with its contents
        /// and recreated empty, then the load is run again. A failure on that second load leaves
        /// Start by exception, with ServiceReady still false.
        /// </summary>
        public void Start()
        {
            try
            {
                Database.TaskQueueSchemaSerializer.LoadAll(taskQueueSchema, TaskQueuePath.DatabasePath, Prefix);
            }
            catch
            {
                TraceLog.WriteCritical((int)MessageId.TableLoad, (int)Verbose.V1, "TaskQueueStorage:Start", "Failed to load Schema from xml database -> destroy Database and restart from stratch");

                //  Failed to load Schema from xml database
                //  -> destroy Database and restart from stratch
                DestroyDatabase();

                //  retry to load Dadabase (should not fail )
                Database.TaskQueueSchemaSerializer.LoadAll(taskQueueSchema, TaskQueuePath.DatabasePath, Prefix);
            }

            TraceLog.WriteInformation((int)MessageId.TableLoad, (int)Verbose.V1, "TaskQueueStorage:Start", "TaskQueueStorage service is ready (Schema loaded)");
            this.ServiceReady = true;
        }

        public void Stop()
        {
            TraceLog.WriteInformation((int)MessageId.TableLoad, (int)Verbose.V1, "TaskQueueStorage:Stop", "TaskQueueStorage service is stopped");
            // Removing a new delegate for the same method and instance detaches the handler added
            // in the constructor, because delegates compare equal by target and method.
            taskQueueSchema.TaskCreated -= new TaskCreatedEvent(OnTaskCreated);
            taskQueueSchema.TaskModified -= new TaskModifiedEvent(OnTaskModified);
            this.ServiceReady = false;
        }

        public bool ServiceReady
        {
            get { return isReady; }
            set { isReady.Value = value; }
        }
        #endregion

        /// <summary>
        /// The recursive Delete removes every file and subfolder under DatabasePath before the
        /// empty folder is created again.
        /// </summary>
        void DestroyDatabase()
        {
            DirectoryInfo di = new DirectoryInfo(TaskQueue.Common.Utils.TaskQueuePath.DatabasePath);
            di.Delete(true);
            di.Create();
        }
    }
}
