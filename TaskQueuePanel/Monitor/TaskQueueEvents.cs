/*
 * Binds the task-queue services and callbacks to this object's lifetime. The constructor starts
 * the services and registers a message callback and a reconstruction callback. Dispose stops the
 * services, unregisters both callbacks and disposes the callback holder.
 */
using System;
using System.Windows.Forms;

namespace TaskQueue.Monitor
{
    public class TaskQueueEvents : IDisposable
    {
        TaskQueueImport.TaskQueueCB taskQueueCB = new TaskQueueImport.TaskQueueCB();

        public TaskQueueEvents()
        {
            TaskQueueImport.Api.TaskQueueManagement.StartServices();
            TaskQueueImport.Callback.CallbackHandler.Register(OnCall);
            taskQueueCB.Register( TaskQueueCallback.ReconstructionCallback.Callback );
        }

        /// <summary>
        /// Each message delivered through CallbackHandler is shown in a message box.
        /// </summary>
        void OnCall(string message)
        {
            MessageBox.Show(message);
        }

        #region IDisposable members

        public void Dispose()
        {
            TaskQueueImport.Api.TaskQueueManagement.StopServices();
            taskQueueCB.UnRegister( TaskQueueCallback.ReconstructionCallback.Callback );
            TaskQueueImport.Callback.CallbackHandler.UnRegister(OnCall);
            taskQueueCB.Dispose();
        }
        #endregion IDisposable members
    }
}
