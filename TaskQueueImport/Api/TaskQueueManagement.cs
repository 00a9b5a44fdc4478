/*
 * Declares the P/Invoke bindings into reconstruction3D.dll. One class creates, registers and
 * destroys a native callback handle. The other starts and stops services and sends queue commands,
 * which exchange XML by handle. Init and UnInit only forward to the service calls.
 */
using System;
using System.Runtime.InteropServices;

namespace TaskQueueImport.Api
{
    public class TaskQueueCB
    {
        private const string DllName = "reconstruction3D.dll";

        #region Methods DllImports
        /// <summary>
        /// Create returns the native handle that Destroy, Register and UnRegister take back;
        /// TaskQueueImport.TaskQueueCB holds it and passes it here.
        /// </summary>
        [DllImport(DllName, EntryPoint = "ReconstructionCBCreate")]
        public static extern IntPtr Create();
        [DllImport(DllName, EntryPoint = "ReconstructionCBDestroy")]
        public static extern void Destroy(IntPtr hr3dcb);
        [DllImport(DllName, EntryPoint = "ReconstructionCBRegister")]
        public static extern void Register(IntPtr hr3dcb);
        [DllImport(DllName, EntryPoint = "ReconstructionCBUnregister")]
        public static extern void UnRegister(IntPtr hr3dcb);
        #endregion
    }

    /// <summary>
    /// Raw bindings for the queue services and commands. Each command takes a handle to an XML
    /// request and returns a handle to the XML reply, which TaskQueueManagement wraps with
    /// TaskQueueXml.FromHandle.
    /// </summary>
    public class TaskQueueManagement
    {
        private const string DllName = "reconstruction3D.dll";

        #region Methods DllImports
        [DllImport(DllName, EntryPoint = "StartServices")]
        public static extern void StartServices();
        [DllImport(DllName, EntryPoint = "StopServices")]
        public static extern void StopServices();
        /// <summary>
        /// Resume, Suspend and Status share one shape: a request handle goes in and a reply handle
        /// comes out, with no managed marshalling of the XML text.
        /// </summary>
        [DllImport(DllName, EntryPoint = "QueueResume")]
        public static extern IntPtr Resume(IntPtr hxml);
        [DllImport(DllName, EntryPoint = "QueueSuspend")]
        public static extern IntPtr Suspend(IntPtr hxml);
        [DllImport(DllName, EntryPoint = "QueueStatus")]
        public static extern IntPtr Status(IntPtr hxml);
        #endregion

        public static void Init()
        {
            StartServices();
        }

        public static void UnInit()
        {
            StopServices();
        }

    }
}
