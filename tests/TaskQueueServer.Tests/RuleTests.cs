/*
 * Checks individual rules and error paths of the server's parts. Some tests use the shared running
 * service and its storage through the fixture, others use a private schema from NewSchema, and the
 * rest call the classes directly with small local TaskBase and IRunnable types. Tests that swap
 * static state, such as ParamXml.Schema or a static event handler, restore it in finally so that
 * later tests in the Server collection see it unchanged.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Threading;
using System.Xml;
using TaskQueue.Interface;
using TaskQueue.Network.Udp;
using TaskQueue.Plugin;
using TaskQueue.Response;
using TaskQueue.Services;
using TaskQueue.Threads;
using TaskQueue.Utils;
using TaskQueueDatabase;
using Xunit;
using static TaskQueue.Tests.ServerFixture;

namespace TaskQueue.Tests
{
    /// <summary>The rules and error paths that the server's jobs rest on.</summary>
    [Collection("Server")]
    public class RuleTests
    {
        readonly ServerFixture server;

        public RuleTests(ServerFixture server)
        {
            // Unlike JobTests, this constructor deletes no tasks before each test.
            this.server = server;
        }

        static TaskQueue.Database.TaskQueueSchema NewSchema()
        {
            var schema = new TaskQueue.Database.TaskQueueSchema();
            // The registered callback ignores every (table, key) notification.
            schema.Register((table, key) => { });
            return schema;
        }

        [Fact]
        public void AStoppedServiceStopsTheStorageItStartedAndStartsAgainListening()
        {
            // Keeps the storage from the first start so it can be checked after Stop.
            TaskQueueStorage started = server.Service.RequestStorage;

            server.Service.Stop();
            Assert.False(started.ServiceReady);
            server.Service.Start();
            // Suspending right after Start leaves the queue paused, which QueueStatus reports as
            // Pause.
            server.Service.Suspend();

            Assert.Equal("Pause", Send(Request(Command("QueueStatus"))));
            Assert.True(server.Service.RequestStorage.ServiceReady);

            // A second listener on localhost port 54321 is expected not to become ready while the
            // restarted service runs.
            var taken = new RequestListener("localhost", 54321);
            taken.Start();
            Assert.False(taken.ServiceReady);
        }

        [Fact]
        public void ACancelGivesBackOnlyTheAttemptOfARun()
        {
            tabletypeTaskTableTask waiting = PluginTask();
            tabletypeTaskTableTask running = PluginTask(taskstatusenum.Working);

            // Cancelling with 0 as the last argument must leave zero attempts for the waiting task
            // and for the working one alike.
            TaskQueueStorage.TaskQueueSchema.ChangeTaskStatus(waiting.Key, taskstatusenum.Canceled, 0);
            TaskQueueStorage.TaskQueueSchema.ChangeTaskStatus(running.Key, taskstatusenum.Canceled, 0);

            Assert.Equal(0, waiting.NbAttempts);
            Assert.Equal(0, running.NbAttempts);
        }

        [Fact]
        public void AMacroWithoutDependenciesDoesNotHideTheMacroOfAPart()
        {
            TaskQueue.Database.TaskQueueSchema schema = NewSchema();
            tabletypeTaskTableTask bare = schema.CreateMacroTask(new List<Guid>(), taskpriorityenum.High);
            // The first macro has no parents, and its dependency record is removed before an empty
            // Insert. The later lookup must still find the macro of the unrelated part.
            schema.TaskDependencies.Dependency.RemoveAll(d => d.Key == bare.Key);
            schema.TaskDependencies.Insert(new tabletypeDependencyTableDependency[0]);
            tabletypeTaskTableTask part = schema.CreateTaskPublication(new pluginparamtype { Item = new pluginparamtypePublication() }, taskpriorityenum.High);
            tabletypeTaskTableTask macro = schema.CreateMacroTask(new List<Guid> { part.Key }, taskpriorityenum.High);

            Assert.Equal(macro.Key, schema.FindMacroTaskOf(part).Key);
        }

        [Fact]
        public void OutputsOfPartsThatAreGoneAreLeftOut()
        {
            TaskQueue.Database.TaskQueueSchema schema = NewSchema();
            var segmented = new pluginparamtype { Item = new pluginparamtypeSegment() };
            segmented.Output.FullName = "/data/segmented";
            tabletypeTaskTableTask segmentation = schema.CreateTaskSegmentation(segmented, taskpriorityenum.Medium);
            // The random key matches no task in this schema.
            schema.AddTaskDepend(segmentation, new List<Guid> { Guid.NewGuid() }, false);
            tabletypeTaskTableTask registration = schema.CreateTaskRegistration(new pluginparamtype { Item = new pluginparamtypeRegister() }, taskpriorityenum.Medium);
            schema.AddTaskDepend(registration, new List<Guid> { Guid.NewGuid(), segmentation.Key }, false);
            // ParamXml.Schema is static, so it is switched to the private schema here and restored
            // in finally.
            TaskQueue.Database.TaskQueueSchema saved = ParamXml.Schema;
            ParamXml.Schema = schema;
            try
            {
                registrationtype models = RegistrationXml.RegistrationToModels(registration.Key, new registrationtype());
                // The first model is the segmentation's output, so the unknown parent listed
                // before it added nothing.
                Assert.Equal("/data/segmented", models.Models.Model[0].InputDirectory.Path);
                // The segmentation's only parent is unknown, so its model list is empty.
                Assert.Empty(RegistrationXml.RegistrationToModels(segmentation.Key, new registrationtype()).Models.Model);
            }
            finally
            {
                ParamXml.Schema = saved;
            }
        }

        [Fact]
        public void OutputFoldersGoWithTheirContentAndAFolderThatCanNotBeMadeIsAnError()
        {
            string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "tq-out-" + Guid.NewGuid().ToString("N"))).FullName;
            var param = new pluginparamtype();
            param.Output.FullName = Path.Combine(root, "out");
            param.CreateOutputDirectory();
            File.WriteAllText(Path.Combine(param.Output.FullName, "volume.dcm"), "x");

            // Destroy removes the folder together with the file written in it.
            param.DestroyOutputDirectory();
            Assert.False(Directory.Exists(param.Output.FullName));

            File.WriteAllText(Path.Combine(root, "file"), "x");
            // A regular file named file is in the way, so this folder cannot be created and the
            // call must throw.
            param.Output.FullName = Path.Combine(root, "file", "out");
            Assert.ThrowsAny<Exception>(() => param.CreateOutputDirectory());
#pragma warning disable 612
            // Even with a null reconstruction parameter, the result reports IsReconstruction for a
            // reconstruction task.
            Assert.True(pluginparamtype.Create(tabletypeTaskTableTask.Create(tasktypeenum.Reconstruction, taskpriorityenum.Medium), (pluginparamtypeReconstruction)null).IsReconstruction);
#pragma warning restore 612
        }

        [Fact]
        public void AResponseThatCanNotBeSerializedIsAnErrorNotAnEmptyReply()
        {
            // XmlSerializer does not support dictionaries, so serializing one must throw rather
            // than return an empty reply.
            Assert.ThrowsAny<Exception>(() => ResponseBuilder<Dictionary<string, string>>.Serialize("taskqueue", new Dictionary<string, string>()));
        }

        [Fact]
        public void AConfigurationSectionThatCanNotBeReadTellsWhy()
        {
            var section = new XmlDocument();
            section.LoadXml("<Plugins/>");
            // An empty Plugins section must fail with a ConfigurationErrorsException.
            Assert.Throws<ConfigurationErrorsException>(() => new TaskQueue.Config.Plugin().Create(null, null, section.DocumentElement));
            section.LoadXml("<General><ServerConf ActivateAutoKill=\"sometimes\"/></General>");
            // The value sometimes is not a boolean, so reading ActivateAutoKill must fail the same
            // way.
            Assert.Throws<ConfigurationErrorsException>(() => new TaskQueue.Config.Server().Create(null, null, section.DocumentElement));
        }

        [Fact]
        public void TaskFactoriesMakeNoTaskWithoutParametersAndTellWhyAPluginDoesNotLoad()
        {
            // Reconstruction from an empty XmlArgs element yields no task, while the plugin
            // factory throws for Stitch.
            Assert.Null(TaskQueue.Tasks.TaskFactory.CreateTaskByType(tasktypeenum.Reconstruction, "<XmlArgs />", null));
            Assert.ThrowsAny<Exception>(() => TaskQueue.Plugins.Tasks.TaskFactory.CreateTaskByType("Stitch", "<XmlArgs />"));
        }

        class Failing : TaskBase
        {
            /// <summary>
            /// Throws with code 3 so that the chain stops at this task.
            /// </summary>
            public override void Process() { throw new TaskException("no scan", 3); }
        }

        class Counting : TaskBase
        {
            public int Runs;
            public override void Process() { Runs++; }
        }

        [Fact]
        public void AChainEndsInErrorAtAFailingTaskAndRefusesACycle()
        {
            var chain = new TaskChain();
            var after = new Counting();
            chain.AddTask(new Failing());
            chain.AddTask(after);
            TaskStatusInternal last = TaskStatusInternal.Unknown;
            chain.Status += (sender, args) => last = args.TaskStatus;

            Assert.Throws<TaskException>(() => chain.Process());
            // The task after the failing one never runs, and the last status event reports Error.
            Assert.Equal(0, after.Runs);
            Assert.Equal(TaskStatusInternal.Error, last);

            var outer = new TaskChain();
            var inner = new TaskChain();
            var counted = new Counting();
            inner.AddTask(counted);
            outer.AddTask(inner);
            // outer and inner now contain each other, yet processing inner still ends and runs
            // counted exactly once.
            inner.AddTask(outer);
            inner.Process();
            Assert.Equal(1, counted.Runs);
        }

        /// <summary>
        /// The type is public because XmlSerializer needs public types.
        /// </summary>
        public class Table
        {
            public string Name { get; set; }
        }

        [Fact]
        public void AFailedSaveKeepsTheLastGoodTableAndAPlainSaveLoadsBack()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            Assert.True(SafeTableSerializer<Table>.SaveXml(file, new Table { Name = "good" }));

            // U+0001 cannot appear in XML 1.0, so this save returns false, and the load shows the
            // file still holds the last good table.
            Assert.False(SafeTableSerializer<Table>.SaveXml(file, new Table { Name = "bad\u0001" }));
            Assert.Equal("good", SafeTableSerializer<Table>.LoadXml(file).Name);

            // The plain serializer overwrites the same file and loads it back.
            DataSerializer<Table>.SaveXml(file, new Table { Name = "plain" });
            Assert.Equal("plain", DataSerializer<Table>.LoadXml(file).Name);
        }

        class Runnable : IRunnable
        {
            public Thread Thread;
            public void Run() { Thread = Thread.CurrentThread; }
        }

        [Fact]
        public void APoolThreadGetsItsPriorityBackAndShutdownStartsNoSender()
        {
            var runnable = new Runnable();
            ThreadRunner.RunAsync(runnable, ThreadPriority.Lowest);
            // Waits up to 100 × 20 ms for the thread to be recorded and for its priority to leave
            // Lowest.
            for (int i = 0; i < 100 && (runnable.Thread == null || runnable.Thread.Priority == ThreadPriority.Lowest); i++) Thread.Sleep(20);
            // After the run, the pool thread is expected back at Normal priority.
            Assert.Equal(ThreadPriority.Normal, runnable.Thread.Priority);

            bool started = false;
            EventHandler onStarted = (sender, args) => started = true;
            QueuedSender.QueuedSenderStarted += onStarted;
            try
            {
                // With the handler attached, Shutdown must not start a sender within 300 ms.
                QueuedSender.Shutdown();
                Thread.Sleep(300);
                Assert.False(started);
            }
            finally
            {
                // The event is static, so the handler is removed even if the assert fails.
                QueuedSender.QueuedSenderStarted -= onStarted;
            }
        }
    }
}
