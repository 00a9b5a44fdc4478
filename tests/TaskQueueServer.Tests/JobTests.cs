/*
 * Drives the running server end to end. Each test writes DICOM scans and a TaskInfo XML file into
 * a fresh temporary folder, sends an AddTaskInfo macro request and looks up the macro task named
 * in the reply. The tests then either inspect the parent tasks created for that macro, or resume
 * the shared service, poll a task's status until it reaches the expected value and suspend the
 * service again in a finally block. The constructor calls DeleteCreatedTasks on the shared
 * fixture, and the Server collection keeps these tests from running in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using TaskQueue.Requests;
using TaskQueue.Services;
using TaskQueueDatabase;
using Xunit;
using static TaskQueue.Tests.ServerFixture;
using trophy = TaskQueue.Requests.trophy;

namespace TaskQueue.Tests
{
    /// <summary>Jobs added from TaskInfo files and run by the server through the plugin host.</summary>
    [Collection("Server")]
    public class JobTests
    {
        readonly ServerFixture server;

        public JobTests(ServerFixture server)
        {
            this.server = server;
            // xUnit builds a new instance for each test, so this call runs before every test in
            // the class.
            server.DeleteCreatedTasks();
        }

        static string NewFolder()
        {
            // The N format gives 32 hex digits without hyphens, so each call yields a new folder
            // name.
            string folder = Path.Combine(Path.GetTempPath(), "tq-job-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Writes two DICOM projections in each folder (or in the scan folder itself).</summary>
        static string Scan(string job, params string[] subfolders)
        {
            string scan = Path.Combine(job, "scan");
            // With no subfolders, the empty name makes Path.Combine return the scan folder itself,
            // so the projections land directly in it.
            foreach (string folder in subfolders.Length == 0 ? new[] { "" } : subfolders)
            {
                Directory.CreateDirectory(Path.Combine(scan, folder));
                // Each folder gets proj0.dcm and proj1.dcm in explicit VR, with the patient name
                // Doe^Jane that the publication test reads back.
                for (int i = 0; i < 2; i++)
                    DicomFile.Write(Path.Combine(scan, folder, "proj" + i + ".dcm"), "Doe^Jane", true);
            }
            return scan;
        }

        /// <summary>
        /// Serializes a trophy object to TaskInfo.xml in the job folder, with the program id as its
        /// only parameter, the scan as source directory and job/publication as output root. Every
        /// call for one job writes the same path, so a later call replaces the earlier file.
        /// </summary>
        static string TaskInfoFile(string job, string programId, string scan, string version = "1.0", string sequence = "")
        {
            var taskInfo = new trophy();
            taskInfo.TaskInfo.Version = version;
            taskInfo.TaskInfo.Parameters = new[] { new Parameter { Key = "ProgramId", Value = programId } };
            taskInfo.TaskInfo.Script.TaskQueue.Plugin.SourceDirectory.Path = scan;
            taskInfo.TaskInfo.Script.TaskQueue.Plugin.Output.Root = Path.Combine(job, "publication");
            taskInfo.TaskInfo.Sequence.Command = sequence;
            string file = Path.Combine(job, "TaskInfo.xml");
            Utils.DataSerializer<trophy>.SaveXml(file, taskInfo);
            return file;
        }

        static string AddTaskInfo(string file)
        {
            // The reply is returned as received: either XML naming the new task or a plain error
            // text that the tests compare directly.
            return Send(Request(string.Format(
                "<Command><TaskQueueMacro Name=\"TaskInfo\" Command=\"AddTaskInfo\"><TaskInfo FileName=\"{0}\"/></TaskQueueMacro></Command>", file)));
        }

        static tabletypeTaskTableTask Added(string reply)
        {
            // Takes the TaskId attribute of the first Task element in the reply and looks that key
            // up in the server's schema.
            return TaskQueueStorage.TaskQueueSchema.FindTask(new Guid(Xml(reply).SelectSingleNode("//Task/@TaskId").Value));
        }

        static List<tabletypeTaskTableTask> Parents(tabletypeTaskTableTask macro)
        {
            // Maps each parent key in the macro's dependency record to its task.
            return TaskQueueStorage.TaskQueueSchema.FindTaskDependency(macro).Parents.Parent
                .Select(p => TaskQueueStorage.TaskQueueSchema.FindTask(p.Key)).ToList();
        }

        static string[] Types(tabletypeTaskTableTask macro)
        {
            // Type names are sorted so that assertions compare parent types regardless of creation
            // order. Duplicates stay, so the counts also matter.
            return Parents(macro).Select(t => t.Type.ToString()).OrderBy(t => t).ToArray();
        }

        static void WaitFor(tabletypeTaskTableTask task, taskstatusenum status, int seconds = 60)
        {
            // Polls the given object's Status every 50 ms until it matches or the deadline passes.
            // On a timeout, the final assert reports the last status seen.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (task.Status != status && DateTime.Now < end) Thread.Sleep(50);
            Assert.Equal(status, task.Status);
        }

        [Fact]
        public void AJobFromATaskInfoFileRunsToDoneAndIsPublished()
        {
            string job = NewFolder();
            tabletypeTaskTableTask macro = Added(AddTaskInfo(TaskInfoFile(job, "1", Scan(job))));
            try
            {
                // Tasks run only while the service is resumed. The finally block suspends it again
                // even if the wait fails, so later tests start with a paused queue.
                server.Service.Resume();
                WaitFor(macro, taskstatusenum.Done);
            }
            finally
            {
                server.Service.Suspend();
            }

            // Single fails unless exactly one .txt file was published anywhere under the output
            // root.
            string published = Directory.GetFiles(Path.Combine(job, "publication"), "*.txt", SearchOption.AllDirectories).Single();
            Assert.Equal("TaskVolumizer3DObject.txt", Path.GetFileName(published));
            Assert.Contains("SourceDirectory-Path=" + Path.Combine(job, "scan"), File.ReadAllText(published));
            // The family name comes from the Doe^Jane projections written by Scan and is read back
            // through a TaskInfo query on the macro.
            Assert.Equal("Doe", Xml(Send("TaskInfo", macro.Key)).SelectSingleNode("//Patient/Name/@Family").Value);
        }

        [Fact]
        public void SuspendingTheQueueCancelsTheRunningPluginWhichRunsAgainAfterResume()
        {
            string job = NewFolder();
            tabletypeTaskTableTask macro = Added(AddTaskInfo(TaskInfoFile(job, "1", Scan(job))));
            // With one scan folder, the macro has exactly one reconstruction parent.
            tabletypeTaskTableTask reconstruction = Parents(macro).Single(t => t.Type == tasktypeenum.Reconstruction);
            // The test sets TASKPROCESS_STEP_MS to 300 for the first run, and back to 20 before
            // resuming and again in finally, so 20 is the value left for later tests.
            Environment.SetEnvironmentVariable("TASKPROCESS_STEP_MS", "300");
            try
            {
                server.Service.Resume();
                // Waiting for Working and then 500 ms more makes the suspend arrive while the
                // reconstruction is running.
                WaitFor(reconstruction, taskstatusenum.Working);
                Thread.Sleep(500);
                Assert.Equal("Ok", Send(Request(Command("QueueSuspend"))));
                // Suspending marks the running reconstruction Canceled before anything has been
                // published.
                Assert.Equal(taskstatusenum.Canceled, reconstruction.Status);
                Assert.Empty(Directory.GetFiles(Path.Combine(job, "publication"), "*.txt", SearchOption.AllDirectories));

                Environment.SetEnvironmentVariable("TASKPROCESS_STEP_MS", "20");
                Assert.Equal("Ok", Send(Request(Command("QueueResume"))));
                WaitFor(macro, taskstatusenum.Done);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TASKPROCESS_STEP_MS", "20");
                server.Service.Suspend();
            }
            // After the rerun exactly one result exists, so the cancelled run left no extra
            // publication.
            Assert.Single(Directory.GetFiles(Path.Combine(job, "publication"), "*.txt", SearchOption.AllDirectories));
        }

        [Fact]
        public void AStandardProgramStitchesTheReconstructionsOfItsSubfolders()
        {
            string job = NewFolder();

            tabletypeTaskTableTask macro = Added(AddTaskInfo(TaskInfoFile(job, "2", Scan(job, "a", "b"))));

            // Under program 2, two subfolders give one reconstruction each, one stitch joining
            // them and one publication, listed here in sorted order.
            Assert.Equal(new[] { "Publication", "Reconstruction", "Reconstruction", "Stitch" }, Types(macro));
        }

        [Theory]
        [InlineData("101", new[] { "Publication", "Reconstruction", "Reconstruction", "Reconstruction", "Reconstruction", "Segmentation", "Segmentation", "Stitch", "Stitch" })]
        [InlineData("103", new[] { "Publication", "Reconstruction", "Reconstruction", "Reconstruction", "Reconstruction", "Registration", "Segmentation", "Segmentation", "Stitch", "Stitch" })]
        public void AProgramOfAHundredOrMoreSegmentsEachJawAndRegistersThemFor103(string programId, string[] types)
        {
            string job = NewFolder();

            // Four jaw folders, two per jaw. Program 101 expects four reconstructions, two
            // stitches, two segmentations and a publication, and 103 adds one registration.
            tabletypeTaskTableTask macro = Added(AddTaskInfo(TaskInfoFile(job, programId, Scan(job, "maxilla1", "maxilla2", "mandible1", "mandible2"))));

            Assert.Equal(types, Types(macro));
        }

        [Fact]
        public void AJawWithASingleScanIsSegmentedWithoutAStitchAndRegistered()
        {
            string job = NewFolder();

            tabletypeTaskTableTask macro = Added(AddTaskInfo(TaskInfoFile(job, "103", Scan(job, "maxilla1", "mandible1", "mandible2"))));

            // With only maxilla1 there is one stitch instead of two, while both segmentations and
            // the registration remain.
            Assert.Equal(new[] { "Publication", "Reconstruction", "Reconstruction", "Reconstruction", "Registration", "Segmentation", "Segmentation", "Stitch" }, Types(macro));
            tabletypeTaskTableTask registration = Parents(macro).Single(t => t.Type == tasktypeenum.Registration);
            // The registration still depends on exactly two parent tasks.
            Assert.Equal(2, TaskQueueStorage.TaskQueueSchema.FindTaskDependency(registration).Parents.Parent.Count);
        }

        [Fact]
        public void PublicationsOfOneNameGetTheirOwnNumberedFolders()
        {
            string job = NewFolder();
            Scan(job, "a");
            // An empty scan path and version 2.0 leave the sequence to name the inputs:
            // Volumizer_1 reads folder a, and both publications take Volumizer_1 under the same
            // name, Case.
            string file = TaskInfoFile(job, "1", "", "2.0", "Volumizer_1=a; Publication_1=Volumizer_1,Case; Publication_2=Volumizer_1,Case");
            // The file is moved into the scan folder, next to the subfolder a that the sequence
            // names.
            File.Move(file, Path.Combine(job, "scan", "TaskInfo.xml"));

            tabletypeTaskTableTask macro = Added(AddTaskInfo(Path.Combine(job, "scan", "TaskInfo.xml")));

            string[] outputs = Parents(macro).Where(t => t.Type == tasktypeenum.Publication)
                .Select(t => Path.GetFileName(TaskQueueStorage.TaskQueueSchema.FindTaskParams(t).Output.FullName)).OrderBy(n => n).ToArray();
            // The two publications of one name get output folders Case1 and Case2 rather than
            // sharing one.
            Assert.Equal(new[] { "Case1", "Case2" }, outputs);
        }

        [Fact]
        public void AVersion2SequenceCreatesItsTasksAndAPublication()
        {
            string job = NewFolder();
            Scan(job, "a", "b");
            string file = TaskInfoFile(job, "1", "", "2.0", "Volumizer_1=a; Volumizer_2=b; Stitcher_1=Volumizer_1,Volumizer_2");
            File.Move(file, Path.Combine(job, "scan", "TaskInfo.xml"));

            tabletypeTaskTableTask macro = Added(AddTaskInfo(Path.Combine(job, "scan", "TaskInfo.xml")));

            // A publication task appears although the sequence names none, and the stitch depends
            // on both volumizers.
            Assert.Equal(new[] { "Publication", "Reconstruction", "Reconstruction", "Stitch" }, Types(macro));
            tabletypeTaskTableTask stitch = Parents(macro).Single(t => t.Type == tasktypeenum.Stitch);
            Assert.Equal(2, TaskQueueStorage.TaskQueueSchema.FindTaskDependency(stitch).Parents.Parent.Count);
        }

        [Fact]
        public void ABadProgramIdSequenceOrScanGetsItsErrorAnswer()
        {
            string job = NewFolder();
            string scan = Scan(job, "a");

            // Program id 50 gets the ProgId error text.
            Assert.Equal("Invalid ProgId", AddTaskInfo(TaskInfoFile(job, "50", scan)));
            // Stitcher_1 refers to Volumizer_9, which the sequence never defines.
            string sequence = TaskInfoFile(job, "1", "", "2.0", "Volumizer_1=a; Stitcher_1=Volumizer_9");
            // File.Copy without overwrite fails when the target exists, which is why this copy is
            // deleted before the next one.
            File.Copy(sequence, Path.Combine(scan, "TaskInfo.xml"));
            Assert.Equal("Invalid TaskInfoSequence", AddTaskInfo(Path.Combine(scan, "TaskInfo.xml")));
            File.Delete(Path.Combine(scan, "TaskInfo.xml"));
            // Publication_1 refers to an undefined Stitcher_9 and gets the same sequence error.
            File.Copy(TaskInfoFile(job, "1", "", "2.0", "Volumizer_1=a; Publication_1=Stitcher_9"), Path.Combine(scan, "TaskInfo.xml"));
            Assert.Equal("Invalid TaskInfoSequence", AddTaskInfo(Path.Combine(scan, "TaskInfo.xml")));
            string empty = Directory.CreateDirectory(Path.Combine(job, "empty")).FullName;
            // A scan folder holding no DICOM files gives the TaskInfo error.
            Assert.Equal("Invalid TaskInfo", AddTaskInfo(TaskInfoFile(job, "1", empty)));
        }

        [Fact]
        public void APluginExitCodeIsRecodedIntoTheBlockOfItsTaskTypeAfterTheSecondAttempt()
        {
            var param = new pluginparamtype { Item = new pluginparamtypeStitch { Stitcher = new stitchertype() } };
            // The stitch input is a directory under a new folder that is never created, so the
            // plugin has nothing to read.
            param.Stitcher.Stitcher.Volumes.Volume.Add(new volumeinputtype { Item = new volumeinputdirectory { Path = Path.Combine(NewFolder(), "missing") } });
            param.Output.FullName = NewFolder();
            // The task is created directly in the schema, without a TaskInfo macro.
            tabletypeTaskTableTask stitch = TaskQueueStorage.TaskQueueSchema.CreateTaskStitcher(param, taskpriorityenum.High);
            try
            {
                server.Service.Resume();
                WaitFor(stitch, taskstatusenum.Error);
            }
            finally
            {
                server.Service.Suspend();
            }

            // The test expects two attempts before Error, and the error code 6003.
            Assert.Equal(2, stitch.NbAttempts);
            Assert.Equal(6003, stitch.ErrorCode);
        }
    }
}
