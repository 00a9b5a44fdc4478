/*
 * Sends each command of the command schema to the server over TCP, through the Send, Request,
 * Command and Xml helpers and the task builders Macro, PluginTask and SetStatus brought in by the
 * static import of ServerFixture, then checks the reply text or XML and the rows kept in
 * TaskQueueStorage.TaskQueueSchema. The collection fixture arrives through the constructor so
 * tests can reach its Service to toggle plugin readiness or suspend the queue. Tests create their
 * own tasks and find them in replies by key, so they can share one store.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using TaskQueue.Services;
using TaskQueueDatabase;
using Xunit;
using static TaskQueue.Tests.ServerFixture;

namespace TaskQueue.Tests
{
    /// <summary>Each command of the command schema, sent to the server's TCP port as a client sends it.</summary>
    [Collection("Server")]
    public class CommandTests
    {
        readonly ServerFixture server;

        public CommandTests(ServerFixture server)
        {
            this.server = server;
        }

        static double Progress(string reply)
        {
            // Parsed with the invariant culture, so a dot-decimal Progress reads the same under
            // any thread culture.
            return double.Parse(Xml(reply).SelectSingleNode("//@Progress").Value, System.Globalization.CultureInfo.InvariantCulture);
        }

        static TaskQueueSchemaStatus StatusOf(Guid taskId)
        {
            // Reads Status and NbAttempts from the returned task row; a reply without that row
            // fails here with a null reference.
            XmlNode task = Xml(Send("TaskStatus", taskId)).SelectSingleNode("//tabletypeTaskTableTask");
            return new TaskQueueSchemaStatus(task.Attributes["Status"].Value, int.Parse(task.Attributes["NbAttempts"].Value));
        }

        class TaskQueueSchemaStatus
        {
            public TaskQueueSchemaStatus(string status, int attempts) { Status = status; Attempts = attempts; }
            public string Status;
            public int Attempts;
        }

        [Fact]
        public void QueueSuspendResumeAndStatus()
        {
            try
            {
                // A resumed, ready queue answers QueueStatus with "Ok", and after QueueSuspend
                // with "Pause".
                Assert.Equal("Ok", Send(Request(Command("QueueResume"))));
                Assert.Equal("Ok", Send(Request(Command("QueueStatus"))));
                Assert.Equal("Ok", Send(Request(Command("QueueSuspend"))));
                Assert.Equal("Pause", Send(Request(Command("QueueStatus"))));
            }
            finally
            {
                // The finally block leaves the queue suspended whatever the assertions do.
                server.Service.Suspend();
            }
        }

        [Fact]
        public void QueueStatusIsKoWhenThePluginsAreNotReady()
        {
            // PluginsReady outranks the queue state: with it false QueueStatus answers "Ko", and
            // finally restores it for the other tests.
            server.Service.PluginsReady = false;
            try
            {
                Assert.Equal("Ko", Send(Request(Command("QueueStatus"))));
            }
            finally
            {
                server.Service.PluginsReady = true;
            }
        }

        [Fact]
        public void TasksListKeepsOnlyTheAskedStatuses()
        {
            tabletypeTaskTableTask failedPart = PluginTask();
            tabletypeTaskTableTask failed = Macro(failedPart);
            tabletypeTaskTableTask waiting = Macro(PluginTask());
            // Only the plugin part is set to Error, yet the macro over it is listed under Error,
            // so a macro's status follows its failed part.
            SetStatus(failedPart, taskstatusenum.Error);

            // The filter asks for Error only, so the waiting macro must be absent and every listed
            // task must read Error.
            string reply = Send(Request(Command("TasksList", "<TaskStatuses><TaskStatus>Error</TaskStatus></TaskStatuses>")));

            XmlDocument xml = Xml(reply);
            Assert.NotNull(xml.SelectSingleNode("//tabletypeTasksList"));
            Assert.NotNull(xml.SelectSingleNode(string.Format("//Task[@Uid='{0}']", failed.Key)));
            Assert.Null(xml.SelectSingleNode(string.Format("//Task[@Uid='{0}']", waiting.Key)));
            foreach (XmlNode task in xml.SelectNodes("//Task"))
                Assert.Equal("Error", task.Attributes["Status"].Value);
        }

        [Fact]
        public void TasksListIsNewestFirst()
        {
            tabletypeTaskTableTask older = Macro();
            // Setting Date on the returned row makes this macro five minutes older than the next
            // one.
            older.Date = DateTime.Now.AddMinutes(-5);
            tabletypeTaskTableTask newer = Macro();

            XmlNodeList tasks = Xml(Send(Request(Command("TasksList", "<TaskStatuses><TaskStatus>All</TaskStatus></TaskStatuses>")))).SelectNodes("//Task");

            int olderIndex = -1, newerIndex = -1;
            for (int i = 0; i < tasks.Count; i++)
            {
                if (tasks[i].Attributes["Uid"].Value == older.Uid) olderIndex = i;
                if (tasks[i].Attributes["Uid"].Value == newer.Uid) newerIndex = i;
            }
            // Both tasks must be found, and the newer must come first.
            Assert.True(newerIndex >= 0 && newerIndex < olderIndex);
        }

        [Fact]
        public void LastTaskAnswersTheTaskCreatedLast()
        {
            tabletypeTaskTableTask macro = Macro();

            // LastTask answers the id of the macro just created.
            Assert.Equal(macro.Key.ToString(), Xml(Send(Request(Command("LastTask")))).SelectSingleNode("//Task/@TaskId").Value);
        }

        [Fact]
        public void TaskInfoAnswersNotAvailableWithoutDicomInformationAndNothingForAnUnknownTask()
        {
            tabletypeTaskTableTask macro = Macro();

            // A macro without DICOM data names its patient "N/A", and an unknown id gets an empty
            // reply.
            Assert.Equal("N/A", Xml(Send("TaskInfo", macro.Key)).SelectSingleNode("//Patient/Name/@Family").Value);
            Assert.Equal("", Send("TaskInfo", Guid.NewGuid()));
        }

        [Fact]
        public void TaskDependentTaskListListsTheParents()
        {
            tabletypeTaskTableTask first = PluginTask(taskstatusenum.Done);
            tabletypeTaskTableTask second = PluginTask(taskstatusenum.Done);
            tabletypeTaskTableTask macro = Macro(first, second);

            XmlDocument xml = Xml(Send("TaskDependentTaskList", macro.Key));

            // The first element under the root carries the macro's id, and the parents follow in
            // the order they were given to Macro.
            Assert.Equal(macro.Key.ToString(), xml.SelectSingleNode("/*/*/@TaskId").Value);
            XmlNodeList parents = xml.SelectNodes("//Dependencies/ParentId/@TaskId");
            Assert.Equal(2, parents.Count);
            Assert.Equal(first.Key.ToString(), parents[0].Value);
            Assert.Equal(second.Key.ToString(), parents[1].Value);
        }

        [Fact]
        public void TaskStatusAnswersTheStoredRowAndNothingForAnUnknownTask()
        {
            tabletypeTaskTableTask task = PluginTask(taskstatusenum.Done);

            // The stored Done row is answered as is, and an unknown id gets an empty reply.
            Assert.Equal("Done", StatusOf(task.Key).Status);
            Assert.Equal("", Send("TaskStatus", Guid.NewGuid()));
        }

        [Fact]
        public void TaskSubTypeIsNotAvailableForAFailedTask()
        {
            tabletypeTaskTableTask failed = PluginTask(taskstatusenum.Error);
            tabletypeTaskTableTask done = PluginTask(taskstatusenum.Done);

            // An Error task answers SubTypeNotAvailable and a Done task SubTypeNoSubtype.
            Assert.Contains("SubTypeNotAvailable", Send("TaskSubType", failed.Key));
            Assert.Contains("SubTypeNoSubtype", Send("TaskSubType", done.Key));
        }

        [Fact]
        public void TaskProgressOfAMacroAveragesItsParents()
        {
            tabletypeTaskTableTask macro = Macro(PluginTask(taskstatusenum.Error), PluginTask(taskstatusenum.Waiting));
            tabletypeTaskTableTask halfDone = Macro(PluginTask(taskstatusenum.Done), PluginTask(taskstatusenum.Waiting));
            tabletypeTaskTableTask removed = PluginTask(taskstatusenum.Deleted);

            // Each parent counts 1 when Done or Error and 0 when Waiting: Error plus Waiting gives
            // (1 + 0) / 2 = 0.5, as does Done plus Waiting. A Deleted task answers -1 and an
            // unknown id answers "Ko".
            Assert.Equal(0.5, Progress(Send("TaskProgress", macro.Key)));
            Assert.Equal(0.5, Progress(Send("TaskProgress", halfDone.Key)));
            Assert.Equal(-1, Progress(Send("TaskProgress", removed.Key)));
            Assert.Equal("Ko", Send("TaskProgress", Guid.NewGuid()));
        }

        [Fact]
        public void TaskProgressCountsARegistrationForATenth()
        {
            var registration = new pluginparamtype { Item = new pluginparamtypeRegister() };
            tabletypeTaskTableTask registered = TaskQueueStorage.TaskQueueSchema.CreateTaskRegistration(registration, taskpriorityenum.Medium);
            SetStatus(registered, taskstatusenum.Error);
            tabletypeTaskTableTask macro = Macro(PluginTask(taskstatusenum.Waiting), registered);

            // The registration weighs 0.1 against 1 for the plugin task: Waiting gives 0 and the
            // failed registration 0.1 × 1, over a total weight of 1.1, about 0.091, checked to
            // three decimals.
            Assert.Equal(0.1 / 1.1, Progress(Send("TaskProgress", macro.Key)), 3);
        }

        [Fact]
        public void TaskOutputPathOfAMacroListsItsRegistrationOutputs()
        {
            var registration = new pluginparamtype { Item = new pluginparamtypeRegister() };
            tabletypeTaskTableTask registered = TaskQueueStorage.TaskQueueSchema.CreateTaskRegistration(registration, taskpriorityenum.Medium);
            // The output path is set on the registration's stored parameters; the macro's
            // TaskOutputPath reports it, while a plain plugin task reports an empty OutputPath.
            TaskQueueStorage.TaskQueueSchema.FindTaskParams(registered).Output.FullName = "/data/registered";
            tabletypeTaskTableTask macro = Macro(PluginTask(taskstatusenum.Done), registered);

            string reply = Send("TaskOutputPath", macro.Key);

            Assert.Equal("/data/registered", Xml(reply).SelectSingleNode("//@OutputPath").Value);
            Assert.Equal("", Xml(Send("TaskOutputPath", PluginTask(taskstatusenum.Done).Key)).SelectSingleNode("//@OutputPath").Value);
        }

        [Fact]
        public void TaskResumeSendsAFailedMacroAndItsFailedParentsBackToWaiting()
        {
            tabletypeTaskTableTask failed = PluginTask();
            tabletypeTaskTableTask done = PluginTask();
            tabletypeTaskTableTask macro = Macro(failed, done);
            // Setting the statuses after building the macro still makes the macro read Error, as
            // the next assertion checks.
            SetStatus(done, taskstatusenum.Done);
            SetStatus(failed, taskstatusenum.Error);
            Assert.Equal("Error", StatusOf(macro.Key).Status);

            string reply = Send("TaskResume", macro.Key);

            // Resume puts the macro and its Error parent back to Waiting with zero attempts and
            // leaves the Done parent as it was.
            Assert.Equal("Waiting", Xml(reply).SelectSingleNode("//@Status").Value);
            Assert.Equal("Waiting", StatusOf(failed.Key).Status);
            Assert.Equal(0, StatusOf(failed.Key).Attempts);
            Assert.Equal("Done", StatusOf(done.Key).Status);
        }

        [Fact]
        public void TaskResumeOfAMacroPassesOverAPartThatIsGone()
        {
            tabletypeTaskTableTask failed = PluginTask();
            tabletypeTaskTableTask gone = PluginTask();
            tabletypeTaskTableTask macro = Macro(failed, gone);
            SetStatus(failed, taskstatusenum.Error);
            // Removing one parent's row leaves the macro with a dependency that no longer
            // resolves; resume must still succeed for the part that remains.
            TaskQueueStorage.TaskQueueSchema.Tasks.Remove(new List<Guid> { gone.Key });
            TaskQueueStorage.TaskQueueSchema.Tasks.Insert(new tabletypeTaskTableTask[0]);

            string reply = Send("TaskResume", macro.Key);

            Assert.Equal("Waiting", Xml(reply).SelectSingleNode("//@Status").Value);
            Assert.Equal("Waiting", StatusOf(failed.Key).Status);
        }

        [Fact]
        public void TaskResumeResetsTheAttemptsOfAFailedTask()
        {
            tabletypeTaskTableTask failed = PluginTask(taskstatusenum.Error);

            // Resuming a lone Error task returns it to Waiting and resets NbAttempts to 0.
            Send("TaskResume", failed.Key);

            Assert.Equal("Waiting", StatusOf(failed.Key).Status);
            Assert.Equal(0, StatusOf(failed.Key).Attempts);
        }

        [Fact]
        public void TaskRemoveDeletesAMacroAndItsParents()
        {
            tabletypeTaskTableTask parent = PluginTask(taskstatusenum.Waiting);
            tabletypeTaskTableTask macro = Macro(parent);

            // Removal marks the macro and its parent Deleted; the rows remain, since StatusOf
            // still finds them.
            string reply = Send("TaskRemove", macro.Key);

            Assert.Equal("Deleted", Xml(reply).SelectSingleNode("//@Status").Value);
            Assert.Equal("Deleted", StatusOf(parent.Key).Status);
        }

        [Fact]
        public void SeveralCommandsInOneGroupMakeAMacroOfTheirTasks()
        {
            tabletypeTaskTableTask last = Macro();

            // Two commands in one group make a new Macro whose parents are the tasks those
            // commands resolve to; both LastTask commands resolve to the last macro, so its key
            // appears twice.
            string reply = Send(Request(Command("LastTask") + Command("LastTask")));

            tabletypeTaskTableTask macro = TaskQueueStorage.TaskQueueSchema.FindTask(new Guid(Xml(reply).SelectSingleNode("//Task/@TaskId").Value));
            Assert.Equal(tasktypeenum.Macro, macro.Type);
            Assert.NotEqual(last.Key, macro.Key);
            var parents = TaskQueueStorage.TaskQueueSchema.FindTaskDependency(macro).Parents.Parent;
            Assert.Equal(new[] { last.Key, last.Key }, new[] { parents[0].Key, parents[1].Key });
        }

        [Fact]
        public void ConsecutiveCommandBlocksChainTheirTasks()
        {
            tabletypeTaskTableTask last = Macro();

            // Passing two blocks to Request chains them, and the resulting task is a new Macro
            // listing the last macro among its parents.
            string reply = Send(Request(Command("LastTask"), Command("LastTask") + Command("LastTask")));

            tabletypeTaskTableTask chained = TaskQueueStorage.TaskQueueSchema.FindTask(new Guid(Xml(reply).SelectSingleNode("//Task/@TaskId").Value));
            Assert.NotEqual(last.Key, chained.Key);
            Assert.Equal(tasktypeenum.Macro, chained.Type);
            Assert.Contains(TaskQueueStorage.TaskQueueSchema.FindTaskDependency(chained).Parents.Parent, p => p.Key == last.Key);
        }

        [Fact]
        public void ARequestThatDoesNotParseIsAnsweredUnknown()
        {
            // The document ends without closing its elements, so it does not parse, and the server
            // answers a ResponseTest whose Message reads "Unkown".
            string reply = Send("<trophy xmlns=\"trophy\"><TaskQueueCommands>");

            Assert.Equal("Unkown", Xml(reply).SelectSingleNode("/ResponseTest/Message").InnerText);
        }
    }
}
