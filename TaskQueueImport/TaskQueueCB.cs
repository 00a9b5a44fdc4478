/*
 * Wraps the native callback handle from the Api bindings in a disposable object. The parameterless
 * constructor creates a handle and the other adopts one. Dispose destroys whichever handle is
 * held, so adopting a handle also takes over its destruction.
 */
using System;

using TaskQueueImport.Api;
using TaskQueueImport.Callback;
using TaskQueue.Utils;
using TaskQueueImport.Data;

namespace TaskQueueImport
{
    /// <summary>
    /// Describe base call for tsq Server interface callback
    /// </summary>
    public class TaskQueueCB: IDisposable
    {
        #region Fields
        private IntPtr hr3dcb = IntPtr.Zero;
        #endregion

        #region Constructors
        public TaskQueueCB(IntPtr hr3dcb)
        {
            this.hr3dcb = hr3dcb;
        }

        public TaskQueueCB()
        {
            hr3dcb = TaskQueueImport.Api.TaskQueueCB.Create();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Acts on the handle passed in, not on the stored one; through the implicit conversion
        /// below a caller can pass the object itself, as in cb.Register(cb).
        /// </summary>
        public void Register(IntPtr hr3dcb)
        {
            TaskQueueImport.Api.TaskQueueCB.Register(hr3dcb);
        }

        public void UnRegister(IntPtr hr3dcb)
        {
            TaskQueueImport.Api.TaskQueueCB.UnRegister(hr3dcb);
        }

        public static implicit operator IntPtr(TaskQueueCB src)
        {
            return src.hr3dcb;
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            TaskQueueImport.Api.TaskQueueCB.Destroy(hr3dcb);
        }
        #endregion
    }
}
