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
            tabletypeTaskTableTask macro = TaskQueueStorage.TaskQueueSchema.CreateMacroTask(new List<Guid>(), taskpriorityenum.High);

            var loaded = new TaskQueueSchema();
            loaded.Register((table, key) => { });
            TaskQueueSchemaSerializer.LoadAll(loaded, TaskQueuePath.DatabasePath, TaskQueueService.Singleton.RequestStorage.Prefix);

            tabletypeTaskTableTask read = loaded.FindTask(macro.Key);
            Assert.NotNull(read);
            Assert.Equal(tasktypeenum.Macro, read.Type);
            Assert.Equal(taskpriorityenum.High, read.PriorityLevel);
            Assert.Equal(taskstatusenum.Waiting, read.Status);
            Assert.NotNull(loaded.FindTaskParams(read));
        }
    }
}
