/*
 * Turns a parsed command tree into request objects and runs queue-level commands.
 * CreateRequestSequence builds one chain per top-level group with CreateSynchroRequest, then folds
 * the chains into a single request with CreateMacroRequest. When a batch holds more than one
 * request, that fold runs each one's Process right away to collect task ids. TaskQueueRequest
 * keeps the queue command for its subclasses, and its Process calls whichever ProcessCommand
 * delegate a subclass picks. TaskQueueManagement covers resume, suspend and status through the
 * shared TaskQueueService singleton.
 */
using System;
using System.Collections.Generic;

using TaskQueue.Network.Tcp.Request.Specialized;
using TaskQueue.Common.Utils;
using TaskQueue.Core;
using TaskQueue.Services;
using System.IO;

namespace TaskQueue.Requests
{
    /// <summary>
    /// Base for requests built from a single queue command. Subclasses choose the handler through
    /// ProcessCommand, and Process runs that handler, turning any exception into "Ko".
    /// </summary>
    public abstract class TaskQueueRequest : TaskRequestBase, IRequest, IRequest<string, string>
    {
        /// <summary>
        /// Set once in the constructor and read through CommandTaskQueue and the two typed helpers
        /// below.
        /// </summary>
        private TaskQueueCommandSchema.commandtypeTaskQueue commandTaskQueue;

        /// <summary>
        /// Subclasses return the delegate for the current command. A null delegate makes the call
        /// in Process throw, and Process then answers "Ko".
        /// </summary>
        protected abstract override ProcessCommand ProcessCommand
        {
            get;
        }

        /// <summary>
        /// Summary TaskQueueCommand from type of IRequest with Macro
        /// </summary>
        /// <param name="commandList"></param>
        /// <returns></returns>
        public static IRequest CreateRequestSequence(List<TaskQueueCommandSchema.taskqueuecommandstype> commandList)
        {
            // Collects one chained request per top-level group, in input order, before they are
            // folded.
            Requests requests = new Requests();
            foreach (TaskQueueCommandSchema.taskqueuecommandstype item in commandList)
            {
                IRequest variant = TaskQueueRequest.CreateSynchroRequest(item);
                requests.Add(variant);
            }

            // With a single group this returns that group's chain unchanged. With several groups
            // it runs each chain now and wraps the task ids they return in one RequestMacro.
            IRequest request = TaskQueueRequest.CreateMacroRequest(requests);

            // The result is null only when a single group produced no request, for example a group
            // with no commands.
            if (request != null)
            {
                TraceLog.WriteVerbose((int)MessageId.RequestTaskQueue, (int)Verbose.V1, "TaskQueueRequest: Command Created", string.Empty);
            }
            else
            {
                TraceLog.WriteWarning((int)MessageId.RequestTaskQueue, (int)Verbose.V1, "TaskQueueRequest: Failed to create command", string.Empty);
            }

            return request;
        }

        /// <summary>
        /// Summary Resume all requests.
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public static IRequest CreateMacroRequest(IRequest req)
        {
            // Any input that is not a Requests batch, including null, is returned unchanged. An
            // empty batch is also returned as is.
            IRequest result = req;
            if (req is Requests)
            {
                Requests reqs = req as Requests;
                if (reqs.Items.Count > 0)
                {
                    // A batch of one collapses to its only member, which is not run here.
                    result = reqs.Items[0];
                }

                // With two or more members, each member is processed immediately, in order, with
                // an empty message. Its result string is parsed for task ids.
                if (reqs.Items.Count > 1)
                {
                    List<Guid> taskRootIds = new List<Guid>();
                    foreach (IRequest r in reqs.Items)
                    {
                        string taskResult = r.Process(string.Empty);
                        List<Guid> ids = TaskRequestBase.GetTasksIds(taskResult);
                        taskRootIds.AddRange(ids);
                    }

                    // Example: members returning ids A and B give a RequestMacro depending on [A,
                    // B]. If no ids come back, the result stays the first member, which has
                    // already run.
                    if (taskRootIds.Count > 0)
                    {
                        RequestMacro reqMacro = new RequestMacro();
                        reqMacro.AddDependencies(taskRootIds);
                        result = reqMacro;
                    }
                }
            }
            return result;
        }

        public static IRequest CreateSynchroRequest(TaskQueueCommandSchema.taskqueuecommandstype tqCmds)
        {
            // Stays null when the group has no commands.
            IRequest synchroRequest = null;
            IRequest lastRequest = null;

            // Each step wraps the previous chain and the new batch. Steps G1, G2, G3 give
            // RequestSynchro(RequestSynchro(G1, G2), G3). Steps with several requests are already
            // run by CreateMacroRequest while the chain is built.
            foreach (TaskQueueCommandSchema.commandstype commands in tqCmds.Commands)
            { 
                IRequest commandRequest = CreateRequests(commands);
                commandRequest = CreateMacroRequest(commandRequest);
                if (lastRequest != null)
                {
                    commandRequest = new RequestSynchro(lastRequest, commandRequest);
                }

                lastRequest = commandRequest;
                synchroRequest = commandRequest;
            }

            return synchroRequest;
        }

        /// <summary>
        /// Summary request of TaskQueue.
        /// </summary>
        /// <param name="commands"></param>
        /// <returns></returns>
        public static IRequest CreateRequests(TaskQueueCommandSchema.commandstype commands)
        {
            Requests reqs = new Requests();
            foreach (TaskQueueCommandSchema.commandtype command in commands.Command)
            {
                // A command that neither factory accepts adds a null entry to the batch.
                IRequest req = CreateRequest(command);
                reqs.Add(req);
            }

            return reqs;
        }

        /// <summary>
        /// Summary of Request to TaskQueue.
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public static IRequest CreateRequest(TaskQueueCommandSchema.commandtype command)
        {
            IRequest request = null;
            // Management commands are tried first. TaskQueueManagement.Create returns null for any
            // other command, which passes the command on to TaskQueueMonitor.
            if (command.IsTaskQueue)
            {
                request = TaskQueueManagement.Create(command.TaskQueue);
                if (request == null)
                {
                    request = TaskQueueMonitor.Create(command.TaskQueue);
                }
            }
            else if (command.IsTaskQueueMacro)
            {

                request = MacroRequest.Create(command.TaskQueueMacro);
          
            }
            return request;
        }

        protected TaskQueueRequest(TaskQueueCommandSchema.commandtypeTaskQueue commandTaskQueue)
        {
            // The field is assigned before the null check. A null command still ends construction
            // with an exception.
            this.commandTaskQueue = commandTaskQueue;

            if (commandTaskQueue == null)
            {
                throw new NullReferenceException("invalid TaskQueueCommand");
            }
        }

        public TaskQueueCommandSchema.commandtypeTaskQueue CommandTaskQueue
        {
            get { return commandTaskQueue; }
        }

        #region IRequest Members

        public override string Process(string message)
        {
            // A null message also fails this test and throws. This throw is outside the try below,
            // so it reaches the caller.
            if (string.Empty != message)
            {
                // protect unecessary future use not desired at this point
                // will be remove when sure this argument not needed.
                throw new ArgumentException("use of message is deprecated");
            }

            // Stays "Ko" when the handler throws for any reason.
            string result = "Ko";
            try
            {
                result = this.ProcessCommand();
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// service instance to make work on taskqueue in your request
        /// </summary>
        protected TaskQueueService TaskQueueService
        {
            // Resolves the singleton on every access. No reference is kept on the request.
            get { return TaskQueue.TaskQueueService.Singleton; }
        }

        /// <summary>
        /// commandtypeTaskQueueTaskStatuses helper.
        /// </summary>
        protected TaskQueueCommandSchema.commandtypeTaskQueueTaskStatuses CommandTaskStatuses
        {
            get
            {
                // Guards against reading the TaskStatuses variant when the command carries another
                // variant.
                if (!commandTaskQueue.IsTaskStatuses)
                {
                    throw new ArgumentException("Invalid type");
                }

                return commandTaskQueue.TaskStatuses;
            }
        }

        /// <summary>
        /// Helper to TaskCommand. DO NOT USE except in derived requestify class
        /// </summary>
        protected TaskQueueCommandSchema.commandtypeTaskQueueTask CommandTask
        {
            get
            {
                // Same guard for the Task variant.
                if (!commandTaskQueue.IsTask)
                {
                    throw new ArgumentException("Invalid type");
                }

                return commandTaskQueue.Task;
            }
        }

        #endregion

    }


    /// <summary>
    /// Handles the queue-wide commands QueueResume, QueueSuspend and QueueStatus. Every other
    /// command is rejected at creation.
    /// </summary>
    public class TaskQueueManagement : TaskQueueRequest, IRequest, IRequest<string, string>
    {
        public static TaskQueueManagement Create(TaskQueueCommandSchema.commandtypeTaskQueue command)
        {
            TaskQueueManagement request = null;
            // A null command gives null here instead of reaching the base constructor's throw.
            if (command == null)
            {
                return request;
            }

            if (TaskQueueManagement.SupportCommand(command.Command))
            {
                request = new TaskQueueManagement(command);
            }

            return request;
        }

        protected TaskQueueManagement(TaskQueueCommandSchema.commandtypeTaskQueue command)
            : base(command)
        {
        }

        /// <summary>
        /// Must list exactly the cases handled in ProcessCommand. An accepted command without a
        /// case would get a null delegate and answer "Ko".
        /// </summary>
        private static bool SupportCommand(TaskQueueCommandSchema.taskqueuecommandenum commandName)
        {
            bool support = false;
            support |= (commandName == TaskQueueCommandSchema.taskqueuecommandenum.QueueResume);
            support |= (commandName == TaskQueueCommandSchema.taskqueuecommandenum.QueueSuspend);
            support |= (commandName == TaskQueueCommandSchema.taskqueuecommandenum.QueueStatus);

            return support;
        }

        #region IRequestify Members

        protected override ProcessCommand ProcessCommand
        {
            get
            {
                ProcessCommand method = null;

                switch (CommandTaskQueue.Command)
                {
                    case TaskQueueCommandSchema.taskqueuecommandenum.QueueResume:
                        method = new ProcessCommand(QueueResume);
                        break;
                    case TaskQueueCommandSchema.taskqueuecommandenum.QueueSuspend:
                        method = new ProcessCommand(QueueSuspend);
                        break;
                    case TaskQueueCommandSchema.taskqueuecommandenum.QueueStatus:
                        method = new ProcessCommand(QueueStatus);
                        break;
                }
                return method;
            }
        }

        #endregion

        private string QueueResume()
        {
            string result = "Ok";
            // Answers "Ok" once Resume returns. A failure in Resume surfaces as "Ko" through
            // Process.
            this.TaskQueueService.Resume();

            return result;
        }

        private string QueueSuspend()
        {
            string result = "Ok";
            this.TaskQueueService.Suspend();

            return result;
        }

        private string QueueStatus()
        {
            // "Ok" needs request storage ready, plugins ready and a running controller. If storage
            // and plugins are ready but the controller is stopped, the answer is "Pause". Any
            // not-ready part gives "Ko".
            bool isOperational = TaskQueueService.Singleton.RequestStorage.ServiceReady;
            isOperational &= this.TaskQueueService.PluginsReady;
            string result = (isOperational ? "Ok" : "Ko");

            if (isOperational)
            {
                result = ((TaskQueueService.Singleton.QueueController).IsRunning ? result : "Pause");
            }
            return result;
        }
    }



}
