/*
 * Sends the resume, suspend and status commands to the native queue and returns the reply XML as a
 * string. Each call reads the command text through ManagementCommand and wraps it in a
 * TaskQueueXml. It passes that to the Api binding under one shared lock and copies the reply's Xml
 * out before both wrappers are disposed. Any exception turns the result into an empty string, so
 * QueueWatcher reads a non-empty Status as a reply from the queue.
 */
using System;
using TaskQueueImport.Api;

namespace TaskQueueImport.Commands
{
    public class TaskQueueManagement
    {
        /// <summary>
        /// One lock for all three commands, so at most one command passes through this class at a
        /// time; SyncRoot exposes it so other code can take the same lock.
        /// </summary>
        static object syncRoot = new Object();

        #region Commands Prepare Command from constants
        /// <summary>
        /// Each get reads the file again and builds a new TaskQueueXml, which the caller owns and
        /// must dispose, as Resume does with using.
        /// </summary>
        protected static TaskQueueXml ResumeXml
        {
            get
            {
                return TaskQueueXml.FromString(ManagementCommand.QueueResume);
            }
        }
        protected static TaskQueueXml SuspendXml
        {
            get
            {
                return TaskQueueXml.FromString(ManagementCommand.QueueSuspend);
            }
        }
        protected static TaskQueueXml StatusXml
        {
            get
            {
                return TaskQueueXml.FromString(ManagementCommand.QueueStatus);
            }
        }
        #endregion
        
        #region Context Sync
        public static Object SyncRoot
        {
            get { return syncRoot; }
        }
        #endregion


        #region Operations
        public static string Resume()
        {
            string output = string.Empty;
            try
            {
                lock (SyncRoot)
                {
                    using (TaskQueueXml input = ResumeXml)
                        using (TaskQueueXml result = TaskQueueXml.FromHandle(Api.TaskQueueManagement.Resume(input)))
                        {
                            // The text is copied out here because result is disposed as soon as
                            // the using block ends.
                            output = result.Xml;
                        }
                }
            }
            catch
            {
                output = string.Empty;
            }
            return output;
        }

        public static string Suspend()
        {
            string output = string.Empty;
            try
            {
                lock (SyncRoot)
                {
                    using (TaskQueueXml input = SuspendXml)
                        using (TaskQueueXml result = TaskQueueXml.FromHandle(Api.TaskQueueManagement.Suspend(input)))
                        {
                            output = result.Xml;
                        }
                }
            }
            catch
            {
                output = string.Empty;
            }
            return output;
        }
        
        public static string Status
        {
            get
            {
                string output = string.Empty;
                try
                {
                    lock (SyncRoot)
                    {
                        using (TaskQueueXml input = StatusXml)
                            using (TaskQueueXml result = TaskQueueXml.FromHandle(Api.TaskQueueManagement.Status(input)))
                            {
                                output = result.Xml;
                            }
                    }
                }
                catch
                {
                    output = string.Empty;
                }
                return output;
            }
        }

        #endregion
    }
}
