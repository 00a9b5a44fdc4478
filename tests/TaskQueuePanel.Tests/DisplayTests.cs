/*
 * Checks the monitor's display rules by driving its WinForms controls directly, often through
 * reflection on private members. Displayed hands a TaskInfos to TaskQueuePanel's private
 * GetTaskInfosToDisplay and returns the patient names in the order the panel keeps them, while
 * Field reads private fields such as the info bar's toggle buttons, whose state changes what that
 * method keeps. The shared Jobs set mixes statuses, priorities and ages and includes one non-Macro
 * task. The list tests place a TQList in a shown Form, build queues with one Working job through
 * Running, then check which page the pager shows and how many rows exist.
 */
using System;
using System.Linq;
using System.Reflection;
using TaskQueue.Monitor.Controls;
using TaskQueue.Monitor.Data;
using TaskQueueImport.Data;
using Xunit;
using TaskStatus = TaskQueue.Monitor.Data.TaskStatus;

namespace TaskQueue.Monitor.Tests
{
    /// <summary>The rules the monitor's list rests on: what is shown, in which order, on which page.</summary>
    [Collection("Monitor")]
    public class DisplayTests
    {
        /// <summary>
        /// Date is minutesAgo minutes before now, so a larger value means an older job; each call
        /// gets a new Guid.
        /// </summary>
        static TaskInfo Info(string name, string type, TaskStatus status, TaskPriority priority, int minutesAgo)
        {
            return new TaskInfo { Guid = Guid.NewGuid(), PatientName = name, Type = type, TaskStatus = status, PriorityLevel = priority, Date = DateTime.Now.AddMinutes(-minutesAgo) };
        }

        static T Field<T>(object owner, string name)
        {
            // GetField returns null when no non-public instance field has that name, so a renamed
            // field fails here with a null reference rather than a clear message.
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>The names the panel would list for these infos, in its order.</summary>
        static string[] Displayed(TaskQueuePanel panel, params TaskInfo[] infos)
        {
            var taskInfos = new TaskInfos();
            taskInfos.Infos.AddRange(infos);
            // Reached by reflection because the method is not public; renaming it breaks these
            // tests at run time, not at compile time.
            MethodInfo display = typeof(TaskQueuePanel).GetMethod("GetTaskInfosToDisplay", BindingFlags.Instance | BindingFlags.NonPublic);
            return ((TaskInfos)display.Invoke(panel, new object[] { taskInfos })).Infos.Select(ti => ti.PatientName).ToArray();
        }

        /// <summary>
        /// The Reconstruction entry is the newest and High, yet the default view expects it left
        /// out, so only Macro jobs are listed there.
        /// </summary>
        static readonly TaskInfo[] Jobs =
        {
            Info("low old", "Macro", TaskStatus.Waiting, TaskPriority.Low, 30),
            Info("high new", "Macro", TaskStatus.Waiting, TaskPriority.High, 10),
            Info("medium working", "Macro", TaskStatus.Working, TaskPriority.Medium, 20),
            Info("high old", "Macro", TaskStatus.Canceled, TaskPriority.High, 40),
            Info("done old", "Macro", TaskStatus.Done, TaskPriority.High, 50),
            Info("done new", "Macro", TaskStatus.Done, TaskPriority.Low, 5),
            Info("failed", "Macro", TaskStatus.Error, TaskPriority.Medium, 15),
            Info("a part", "Reconstruction", TaskStatus.Waiting, TaskPriority.High, 1),
        };

        [Fact]
        public void TheWaitDeckListsPendingJobsByPriorityThenOldestFirst()
        {
            using (var panel = new TaskQueuePanel())
            {
                // With the default toggles the panel lists Waiting, Working and Canceled jobs,
                // High before Medium before Low, and within High the 40-minute job before the
                // 10-minute one; Done, Error and the Reconstruction part are left out.
                Assert.Equal(new[] { "high old", "high new", "medium working", "low old" }, Displayed(panel, Jobs));
            }
        }

        [Fact]
        public void TheDoneAndErrorTogglesListFinishedJobsNewestFirst()
        {
            using (var panel = new TaskQueuePanel())
            {
                TQInfo info = Field<TQInfo>(panel, "tqInfo1");
                // Turning the wait toggle off and the done toggle on swaps the set to finished
                // jobs, newest first: done new at 5 minutes, then done old at 50.
                Field<TQImageButton>(info, "btnWait").IsToggled = false;
                Field<TQImageButton>(info, "btnDone").IsToggled = true;
                Assert.Equal(new[] { "done new", "done old" }, Displayed(panel, Jobs));

                // With error also on, the failed job at 15 minutes falls between the two by date
                // alone, whatever its priority.
                Field<TQImageButton>(info, "btnError").IsToggled = true;
                Assert.Equal(new[] { "done new", "failed", "done old" }, Displayed(panel, Jobs));
            }
        }

        [Fact]
        public void TheNameFilterKeepsMatchingJobsAndTheRunningOne()
        {
            using (var panel = new TaskQueuePanel())
            {
                try
                {
                    // "OLD" matches the lower-case "old" names, so the filter ignores case, and
                    // the Working job stays although its name does not contain it. The filter
                    // lives on the singleton controller, so finally resets it to keep it from
                    // reaching other tests.
                    TaskQueueController.Singleton.Filter = "OLD";
                    Assert.Equal(new[] { "high old", "medium working", "low old" }, Displayed(panel, Jobs));
                }
                finally
                {
                    TaskQueueController.Singleton.Filter = string.Empty;
                }
            }
        }

        [Fact]
        public void ThePagerSelectsOnlyExistingPagesAndTellsWhichOne()
        {
            // Pages are numbered from 0, so with PageCount 3 the valid ids are 0 to 2.
            var pager = new TQClassicPager { PageCount = 3 };
            int told = -1;
            pager.PageChanged += (sender, args) => told = args.PageId;

            // 3 is out of range: the current page stays 0 and PageChanged is not raised, so told
            // keeps -1.
            pager.SelectPage(3);
            Assert.Equal(0, pager.PageCurrent);
            Assert.Equal(-1, told);

            // A valid id both moves the page and raises PageChanged with that id.
            pager.SelectPage(2);
            Assert.Equal(2, pager.PageCurrent);
            Assert.Equal(2, told);
        }

        /// <summary>Waiting macros, newest last, with the one at index running Working.</summary>
        static TaskInfos Running(int count, int running)
        {
            var infos = new TaskInfos();
            // Job i is count - i minutes old, so job 0 is the oldest and the last job the newest;
            // only the job at index running is Working.
            for (int i = 0; i < count; i++)
                infos.Infos.Add(Info("job " + i, "Macro", i == running ? TaskStatus.Working : TaskStatus.Waiting, TaskPriority.Medium, count - i));
            return infos;
        }

        /// <summary>
        /// Reaches Pager through a subclass so the tests can read and select pages.
        /// </summary>
        class ListUnderTest : TQList
        {
            public IPager PublicPager { get { return this.Pager; } }
        }

        [Fact]
        public void SelectActivePageShowsThePageOfTheRunningJob()
        {
            using (var form = new System.Windows.Forms.Form())
            using (var list = new ListUnderTest())
            {
                form.Controls.Add(list);
                // Showing the form lays the list out, and its page count depends on its height, as
                // the resize in the next test shows.
                form.Show();
                list.SetTaskList(Running(30, 25));
                // The counts fit eleven rows a page at this size: 30 jobs make pages of 11, 11 and
                // 8, and job 25 falls on page 2.
                Assert.Equal(3, list.PublicPager.PageCount);
                // Paging away first proves SelectActivePage moves to the running job's page rather
                // than keeping the current one.
                list.PublicPager.SelectPage(0);

                list.SelectActivePage(false);

                Assert.Equal(2, list.PublicPager.PageCurrent);

                // Setting a new list follows the running job without another call: with 20 jobs
                // and job 15 Working the page becomes 1, which holds jobs 11 to 19, nine rows.
                list.SetTaskList(Running(20, 15));
                Assert.Equal(1, list.PublicPager.PageCurrent);
                Assert.Equal(9, list.Controls.OfType<TQListItem>().Count());
            }
        }

        [Fact]
        public void TheListShowsOneRowATaskOnTheRunningPageAndFollowsItWhenResized()
        {
            using (var form = new System.Windows.Forms.Form())
            using (var list = new ListUnderTest())
            {
                form.Controls.Add(list);
                form.Show();
                list.SetTaskList(Running(27, 25));

                list.SelectActivePage(true);
                Assert.Equal(2, list.PublicPager.PageCurrent);
                // 27 jobs leave jobs 22 to 26 on the last page, and one TQListItem control exists
                // per shown task, not per page slot.
                Assert.Equal(5, list.Controls.OfType<TQListItem>().Count());

                list.SetTaskList(Running(30, 14));
                list.PublicPager.SelectPage(1);
                // Shrinking the list changes the page size, and the list re-selects the running
                // job's page instead of keeping page 1: with job 14 Working it ends on page 2,
                // which fits six rows a page (jobs 12 to 17).
                list.Height -= 5 * 33;
                Assert.Equal(2, list.PublicPager.PageCurrent);
            }
        }

        [Fact]
        public void TheRunButtonHidesWhileTheQueueIsOff()
        {
            using (var form = new System.Windows.Forms.Form())
            using (var info = new TQInfo())
            {
                form.Controls.Add(info);
                form.Show();
                var infos = new TaskInfos();
                infos.Infos.Add(Info("running", "Macro", TaskStatus.Working, TaskPriority.Medium, 1));
                MethodInfo update = typeof(TQInfo).GetMethod("OnNewTaskInfo", BindingFlags.Instance | BindingFlags.NonPublic);

                // Only the queue status changes between the two calls, so the run button's
                // visibility follows it: shown while Active, hidden while Off.
                update.Invoke(info, new object[] { TaskQueueStatus.Active, infos });
                Assert.True(Field<TQImageButton>(info, "btnRun").Visible);
                update.Invoke(info, new object[] { TaskQueueStatus.Off, infos });
                Assert.False(Field<TQImageButton>(info, "btnRun").Visible);
            }
        }

        [Fact]
        public void DetailsKeepTheirValuesWhenTheJobLeavesTheQueue()
        {
            using (var detail = new DetailPanel(Guid.NewGuid()))
            {
                // An empty TaskInfos means the job is no longer listed; the detail must keep its
                // Loading text rather than clear it.
                typeof(DetailPanel).GetMethod("OnNewTaskInfo", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(detail, new object[] { TaskQueueStatus.Active, new TaskInfos() });

                Assert.StartsWith("Loading", Field<TQImageButton>(detail, "tqTaskGuidButton").TextButton);
            }
        }

        [Fact]
        public void ErrorCodesAreNamedByTheirWholeRange()
        {
            // ErrorCodeUser is looked up by its full name in the panel's assembly, so moving or
            // renaming it fails only at run time.
            MethodInfo name = typeof(TaskQueuePanel).Assembly.GetType("TaskQueue.Monitor.ErrorCodeUser").GetMethod("GetErrorStringForUser");

            // The leading digit picks the range and the last four digits the number: 19999 is
            // named in the CORE range and 29999 in the DDB range, both as 9999.
            Assert.Equal("ERR_S_TQ_CORE_9999", name.Invoke(null, new object[] { 19999 }));
            Assert.Equal("ERR_S_TQ_DDB_9999", name.Invoke(null, new object[] { 29999 }));
        }
    }
}
