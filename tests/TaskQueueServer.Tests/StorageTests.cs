/*
 * Checks that a task made in the running server's shared TaskQueueStorage.TaskQueueSchema is
 * written to the database folder, and what TaskQueueSchemaSerializer.LoadAll does to stored tasks
 * when it reads them back. Each test builds its own fresh TaskQueueSchema to load into, so the
 * live schema is only written to, never reloaded.
 */
using System;
using System.Collections.Generic;
using TaskQueue.Common.Utils;
using TaskQueue.Database;
using TaskQueue.Services;
using TaskQueueDatabase;
using Xunit;

namespace TaskQueue.Tests
{
    [Collection("Server")]
    public class StorageTests
    {
        [Fact]
        public void TaskCreatedInTheSchemaIsSavedAndReadBackByLoadAll()
        {
            // A macro with an empty parent list is enough to produce one stored task row of known
            // type, priority and status.
            tabletypeTaskTableTask macro = TaskQueueStorage.TaskQueueSchema.CreateMacroTask(new List<Guid>(), taskpriorityenum.High);

            var loaded = new TaskQueueSchema();
            loaded.Register((table, key) => { });
            // Loads with the prefix the running service's RequestStorage uses, unlike the purge
            // test, which passes an empty prefix.
            TaskQueueSchemaSerializer.LoadAll(loaded, TaskQueuePath.DatabasePath, TaskQueueService.Singleton.RequestStorage.Prefix);

            tabletypeTaskTableTask read = loaded.FindTask(macro.Key);
            Assert.NotNull(read);
            Assert.Equal(tasktypeenum.Macro, read.Type);
            Assert.Equal(taskpriorityenum.High, read.PriorityLevel);
            Assert.Equal(taskstatusenum.Waiting, read.Status);
            // Checks that the task's parameter record came back as well as its row.
            Assert.NotNull(loaded.FindTaskParams(read));
        }

        [Fact]
        public void LoadAllPurgesDeletedAndOldFinishedTasksAndPutsWorkingTasksBackToWaiting()
        {
            TaskQueueSchema schema = TaskQueueStorage.TaskQueueSchema;
            tabletypeTaskTableTask deleted = ServerFixture.Macro();
            tabletypeTaskTableTask oldDone = ServerFixture.Macro();
            tabletypeTaskTableTask oldWaiting = ServerFixture.Macro();
            tabletypeTaskTableTask working = ServerFixture.Macro();
            ServerFixture.SetStatus(deleted, taskstatusenum.Deleted);
            ServerFixture.SetStatus(oldDone, taskstatusenum.Done);
            ServerFixture.SetStatus(working, taskstatusenum.Working);
            // oldDone and oldWaiting share this three-day-old Date, so the only difference LoadAll
            // sees between them is Done versus Waiting.
            oldDone.Date = oldWaiting.Date = DateTime.Now.AddDays(-3);
            ServerFixture.SetStatus(oldWaiting, taskstatusenum.Waiting);

            var loaded = new TaskQueueSchema();
            loaded.Register((table, key) => { });
            TaskQueueSchemaSerializer.LoadAll(loaded, TaskQueuePath.DatabasePath, "");

            Assert.DoesNotContain(loaded.Tasks.Tasks, t => t.Key == deleted.Key || t.Key == oldDone.Key);
            Assert.Equal(taskstatusenum.Waiting, loaded.FindTask(oldWaiting.Key).Status);
            // A Working task is expected to come back as Waiting after the load.
            Assert.Equal(taskstatusenum.Waiting, loaded.FindTask(working.Key).Status);
        }
    }
}
