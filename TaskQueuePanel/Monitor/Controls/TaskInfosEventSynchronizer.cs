/*
 * Passes TaskQueueController.NewTaskInfo notifications onto a control's UI thread and fires the
 * subscribed TaskInfosHandler delegates there. The constructor subscribes to the static controller
 * event. OnNewTaskInfoSafe adds this instance's AutoResetEvent to the caller's waitHandles list,
 * then runs OnNewTaskInfo, through control.Invoke when called off the UI thread. OnNewTaskInfo
 * calls the handlers and afterwards sets the handle it was given, even if they throw. The
 * subscription ends through UnRegister, called directly, on control disposal, or from the
 * finalizer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using TaskQueue.Monitor.Data;

namespace TaskQueue.Monitor.Controls
{
    /// <summary>
    /// 任务事件触发同步器。实现某进程内不同线程发出的任务更改事件，确保按先入先出的序列传递到监听处理过程，可防止监听事
    /// 件提取状态数据后，由其它线程所引发的数据（具体为Queue,指监视队列的数据结构，仅提取状态时需要同步）更
    /// 改，导致监听过程错误提取数据或异常情况出现。
    /// </summary>
    public class TaskInfosEventSynchronizer
    {
        private Control control;
        private TaskInfosHandler h;
        /// <summary>
        /// Starts unsignalled; it is appended to the caller's waitHandles and set once handlers
        /// have run, releasing one waiter each time.
        /// </summary>
        private EventWaitHandle sync = new AutoResetEvent(false);
        public event TaskInfosHandler NewTaskInfo
        {
            // Synchronized locks the instance, so concurrent add and remove on h cannot lose
            // updates.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { h += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { h -= value; }
        }

        /// <summary>
        /// 触发同步实例
        /// </summary>
        /// <param name="control">要安全访问的界面指针</param>
        /// <param name="newTaskInfo">同步后触发的界面方法</param>
        public TaskInfosEventSynchronizer(Control control, TaskInfosHandler newTaskInfo)
        {
            this.control = control;
            // Each instance subscribes once here; the subscription lasts until UnRegister runs,
            // called directly or when the control is disposed. The static event holds the
            // instance, so the finalizer would not run before that.
            TaskQueueController.NewTaskInfo += new TaskInfosHandlerSync(OnNewTaskInfoSafe);
            h += newTaskInfo;
            // Unsubscribing on disposal stops later notifications from invoking onto a disposed
            // control.
            control.Disposed += (sender, e) => UnRegister();
        }
        /// <summary>
        /// 同步器析构，取消对监听的响应
        /// </summary>
        ~TaskInfosEventSynchronizer()
        {
            UnRegister();
        }

        public void UnRegister()
        {
            // Removing a new delegate with the same target and method drops the one added in the
            // constructor; when none is subscribed this does nothing.
            TaskQueueController.NewTaskInfo -= new TaskInfosHandlerSync(OnNewTaskInfoSafe);
        }

        /// <summary>
        /// 触发监听事件处理
        /// </summary>
        /// <param name="status"></param>
        /// <param name="taskInfos"></param>
        /// <param name="waitHandles"></param>
        private void OnNewTaskInfoSafe(TaskQueueStatus status, TaskInfos taskInfos, List<WaitHandle> waitHandles)
        {
            try
            {
                //添加同步信号
                List<WaitHandle> handles = new List<WaitHandle>();
                handles.Add(sync);
                // Only the local list holding sync goes on to OnNewTaskInfo, so only sync is set
                // there, not handles already in waitHandles.
                waitHandles.AddRange(handles.ToArray());

                //触发事件处理
                TaskInfosHandlerSync handler = new TaskInfosHandlerSync(OnNewTaskInfo);
                if (control.InvokeRequired)
                {
                    // Invoke blocks this thread until OnNewTaskInfo has finished on the UI thread.
                    control.Invoke(handler, new object[] { status, taskInfos, handles });
                }
                else
                {
                    handler(status, taskInfos, handles);
                }
            }
            catch { }
        }
        /// <summary>
        /// 触发新任务事件中转
        /// </summary>
        /// <param name="status"></param>
        /// <param name="tskInfos"></param>
        /// <param name="waitHandles"></param>
        private void OnNewTaskInfo(TaskQueueStatus status, TaskInfos tskInfos, List<WaitHandle> waitHandles)
        {
            try
            {
                FireNewTaskInfo(status, tskInfos);
            }
            catch { }
            finally
            {
                //工人线程开启，允许读取工作队列
                if (waitHandles != null)
                {
                    // Each item is cast to EventWaitHandle so that Set can be called on it.
                    foreach (EventWaitHandle waitHandle in waitHandles)
                    {
                        if (waitHandle != null)
                        {
                            waitHandle.Set();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 触发新任务事件
        /// </summary>
        private void FireNewTaskInfo(TaskQueueStatus status, TaskInfos taskInfos)
        {
            // With no subscribers nothing runs.
            if (h == null) return;
            // Handlers never see null; a missing list becomes an empty TaskInfos.
            taskInfos = taskInfos == null ? new TaskInfos() : taskInfos;
            try
            {
                h(status, taskInfos);
            }
            catch (Exception exc)
            {
                // Handler exceptions are written to the console and swallowed, and the wait
                // handles are still set by the caller's finally block.
                Console.WriteLine(exc.Message);
            }
        }
    }
}
