/*
 * Runs the monitor's jobs end to end against the server the collection fixture keeps running.
 * JobFolder builds a drop folder with two DICOM projections and a TaskInfo.xml naming the scan and
 * publication folders; Refresh runs one controller refresh with a temporary NewTaskInfo handler
 * and returns what it handed on; WaitFor polls Refresh until a task matches or time runs out, and
 * Job finds the Macro for a patient. Several tests suspend the queue to hold a job still and
 * resume it in finally, since the queue state is shared with every test in the collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using TaskQueue.Monitor.Controls;
using TaskQueue.Monitor.Data;
using TaskQueue.Tests;
using TaskQueueImport.Commands;
using Xunit;

namespace TaskQueue.Monitor.Tests
{
    /// <summary>The monitor's jobs, through its own classes, against the running server.</summary>
    [Collection("Monitor")]
    public class MonitorTests
    {
        /// <summary>A folder as a user drops it: TaskInfo.xml beside the scan's projections.</summary>
        static DirectoryInfo JobFolder(string patient)
        {
            var job = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "tq-drop-" + Guid.NewGuid().ToString("N")));
            string scan = Directory.CreateDirectory(Path.Combine(job.FullName, "scan")).FullName;
            // The projections carry the patient as a caret-separated name, which the monitor lists
            // with a space, as the Job lookups show.
            for (int i = 0; i < 2; i++) DicomFile.Write(Path.Combine(scan, "proj" + i + ".dcm"), patient, true);
            File.WriteAllText(Path.Combine(job.FullName, "TaskInfo.xml"), string.Format(
                "<trophy type=\"\"><TaskInfo Version=\"1.0\" type=\"\" Priority=\"Medium\"><Parameters><Parameter Key=\"ProgramId\" Value=\"1\" /></Parameters>"
                + "<Script><TaskQueue><Plugin><SourceDirectory Path=\"{0}\" /><Output Root=\"{1}\" /></Plugin></TaskQueue></Script></TaskInfo></trophy>",
                scan, Path.Combine(job.FullName, "publication")));
            return job;
        }

        /// <summary>One refresh of the controller, as its loop does, and the task infos it hands on.</summary>
        static TaskInfos Refresh()
        {
            TaskInfos seen = null;
            // NewTaskInfo is static, so the handler is removed in finally to stop it collecting
            // from every later refresh; seen stays null if the refresh raises nothing.
            TaskInfosHandlerSync handler = (status, infos, waitHandles) => seen = infos;
            TaskQueueController.NewTaskInfo += handler;
            try
            {
                TaskQueueController.Singleton.RefreshTaskInfos();
            }
            finally
            {
                TaskQueueController.NewTaskInfo -= handler;
            }
            return seen;
        }

        static TaskInfo WaitFor(Func<TaskInfo, bool> match, int seconds = 60)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            TaskInfo found;
            while ((found = Refresh().Infos.FirstOrDefault(match)) == null && DateTime.Now < end) Thread.Sleep(200);
            // The loop ends on a match or at the deadline, and a miss fails the test here.
            Assert.NotNull(found);
            return found;
        }

        static TaskInfo Job(string patient)
        {
            return WaitFor(ti => ti.Type == "Macro" && ti.PatientName == patient);
        }

        [Fact]
        public void TheStatusButtonCommandsSuspendAndResumeTheQueue()
        {
            try
            {
                // The controller's status is expected to change straight away, with no refresh in
                // between.
                TaskQueueManagement.Suspend();
                Assert.Equal(TaskQueueStatus.Suspended, TaskQueueController.Singleton.TaskQueueStatus);
                TaskQueueManagement.Resume();
                Assert.Equal(TaskQueueStatus.Active, TaskQueueController.Singleton.TaskQueueStatus);
            }
            finally
            {
                // Resumes again so a failed assertion never leaves the shared queue suspended.
                TaskQueueManagement.Resume();
            }
        }

        [Fact]
        public void ADroppedFolderBecomesAJobListedWithItsPatientUntilDone()
        {
            TaskQueueAPI.AddReconstruction(JobFolder("Drop^Dana"));

            // The dropped job shows up as a Macro named with the caret replaced by a space.
            Guid macro = Job("Drop Dana").Guid;
            TaskInfo done = WaitFor(ti => ti.Guid == macro && ti.TaskStatus == TaskStatus.Done);
            // A finished job reports a progress of 1.0.
            Assert.Equal(1.0, done.Progress);
        }

        [Fact]
        public void RetrySendsAFailedJobBackAndRemoveDeletesIt()
        {
            DirectoryInfo job = JobFolder("Fail^Fred");
            try
            {
                // Suspending first keeps the job waiting while its scan folder is deleted, so once
                // resumed it must fail instead of completing.
                TaskQueueManagement.Suspend();
                TaskQueueAPI.AddReconstruction(job);
                Guid macro = Job("Fail Fred").Guid;
                Directory.Delete(Path.Combine(job.FullName, "scan"), true);
                TaskQueueManagement.Resume();
                WaitFor(ti => ti.Guid == macro && ti.TaskStatus == TaskStatus.Error);

                // Suspending again before TaskResume keeps the job in Waiting long enough for the
                // next refresh to see it.
                TaskQueueManagement.Suspend();
                TaskQueueController.Singleton.TaskResume(macro);
                Assert.Equal(TaskStatus.Waiting, Refresh().Infos.Single(ti => ti.Guid == macro).TaskStatus);

                TaskQueueController.Singleton.TaskRemove(macro);
                // After TaskRemove the job is no longer listed at all.
                Assert.DoesNotContain(Refresh().Infos, ti => ti.Guid == macro);
            }
            finally
            {
                TaskQueueManagement.Resume();
            }
        }

        [Fact]
        public void DetailsListTheDependenciesOfAJob()
        {
            TaskQueueAPI.AddReconstruction(JobFolder("Detail^Dora"));
            Guid macro = Job("Detail Dora").Guid;

            // A dropped job has two dependencies; their types are sorted so the check does not
            // depend on their order.
            List<Guid> dependencies = TaskQueueController.Singleton.GetTaskDependency(macro);

            Assert.Equal(2, dependencies.Count);
            Assert.Equal(new[] { "Publication", "Reconstruction" },
                Refresh().Infos.Where(ti => dependencies.Contains(ti.Guid)).Select(ti => ti.Type).OrderBy(t => t).ToArray());
            // For this macro the output path reads as an empty string.
            Assert.Equal(string.Empty, TaskQueueController.Singleton.GetTaskOutputPath(macro));
        }

        [Fact]
        public void AJobWhosePatientIsNotFoundIsNamedNotAvailable()
        {
            var task = new TaskQueueImport.Data.Task { Uid = Guid.NewGuid(), Type = TaskQueueImport.Data.TaskType.Macro };
            // The overload taking a single Task is picked by its parameter types; a task with a
            // fresh Uid has no patient data, so PatientName comes back "N/A".
            MethodInfo info = typeof(TaskQueueController).GetMethod("GetTaskInfo", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(TaskQueueImport.Data.Task) }, null);

            Assert.Equal("N/A", ((TaskInfo)info.Invoke(TaskQueueController.Singleton, new object[] { task })).PatientName);
        }

        [Fact]
        public void AControlThatIsDisposedGetsNoMoreQueueUpdates()
        {
            int updates = 0;
            var control = new System.Windows.Forms.Control();
            // Nothing holds the synchronizer, yet updates still arrive, and they must stop once
            // the control is disposed.
            new TaskInfosEventSynchronizer(control, (status, infos) => updates++);

            Refresh();
            Assert.True(updates > 0);
            control.Dispose();
            updates = 0;
            Refresh();
            Assert.Equal(0, updates);
        }

        [Fact]
        public void ThePortOf8001AnswersTheTaskListWithOneHeader()
        {
            // After StartAsync the test expects port 8001 to answer, retrying refused connections
            // up to 50 times, 200 ms apart, while it comes up.
            TaskQueueController.Singleton.StartAsync();
            string reply = null;
            for (int i = 0; i < 50 && reply == null; i++)
            {
                try
                {
                    using (var client = new TcpClient("localhost", 8001))
                    using (NetworkStream stream = client.GetStream())
                    {
                        byte[] request = Encoding.ASCII.GetBytes("GET / HTTP/1.0\r\n\r\n");
                        stream.Write(request, 0, request.Length);
                        reply = new StreamReader(stream).ReadToEnd();
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(200);
                }
            }

            Assert.StartsWith("HTTP/1.0 200 OK", reply);
            // Exactly one "HTTP/1.0" occurrence means a single status line, with no second header
            // block before the task list.
            Assert.Equal(1, reply.Split(new[] { "HTTP/1.0" }, StringSplitOptions.None).Length - 1);
            Assert.Contains("<TaskInfos", reply);
        }
    }
}
