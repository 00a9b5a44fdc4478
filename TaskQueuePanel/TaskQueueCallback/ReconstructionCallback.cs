using System;
using System.Runtime.InteropServices;
using System.Text;

using TaskQueueImport.Api;
using TaskQueueImport.Callback;

namespace TaskQueueCallback
{
    /// <summary>
    /// The function the native reconstruction library calls with a zero-terminated UTF-8 message;
    /// the message goes on to CallbackHandler.FireCall.
    /// </summary>
    public static class ReconstructionCallback
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void NativeCallback(IntPtr message);

        // Kept in a static field so the delegate lives as long as the native side may call it.
        private static readonly NativeCallback callback = OnCall;

        public static IntPtr Callback
        {
            get { return Marshal.GetFunctionPointerForDelegate(callback); }
        }

        private static void OnCall(IntPtr message)
        {
            var buffer = new byte[TaskQueueXml.ZeroStringLength(message)];
            Marshal.Copy(message, buffer, 0, buffer.Length);
            CallbackHandler.FireCall(Encoding.UTF8.GetString(buffer));
        }
    }
}
