/*
 * Holds a serializable list of database task statuses and folds them into one TaskStatusInternal
 * flag value. Each status is cast by its numeric value, so the two enums must share values. An All
 * anywhere in the list returns All at once, and an empty list yields 0.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;



using TaskQueue.Interface;
using TaskQueue.Utils;

using TaskQueue.Response;

namespace TaskQueue.Requests
{
    [Serializable()]
    public class TaskStatusCollection : List<TaskQueueDatabase.taskstatusenum>
    {
    }

    [Serializable()]
    public class TaskStatusHandler
    {
        TaskStatusCollection taskStatuses = new TaskStatusCollection();

        public TaskStatusHandler()
        {
        }

        public TaskStatusCollection TaskStatuses
        {
            get { return taskStatuses; }

            set { taskStatuses = value; }
        }

        /// <summary>
        /// For example, a list of Waiting and Working gives Waiting | Working. The check for 0 only
        /// seeds the result before the OR.
        /// </summary>
        public TaskStatusInternal TaskStatus
        {
            get
            {
                TaskStatusInternal status = (TaskStatusInternal)0;

                foreach (TaskQueueDatabase.taskstatusenum ts in this.TaskStatuses)
                {
                    if (ts != TaskQueueDatabase.taskstatusenum.All)
                    {
                        TaskStatusInternal o = (TaskStatusInternal)ts;
                        if (status == (TaskStatusInternal)0)
                        {
                            status = o;
                        }
                        status |= o;
                    }
                    else
                    {
                        return TaskStatusInternal.All;
                    }
                }
                return status;
            }
        }
    }
}
