/*
 * Calls a native reconstruction entry point in taskqueue.dll for a project directory. The public
 * overload first points PATH at the TaskQueue service folder and then calls the string overload.
 * That overload passes the path as a null-terminated UTF-8 buffer and decodes the native result.
 * PATH is put back in a finally block, so it is restored even if the call throws.
 */
using System;
using System.Text;

using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using TaskQueueImport.Api;

namespace TaskQueue.Monitor
{
    public class TaskQueueAPI
    {
        #region win api replacement

        [DllImport("taskqueue.dll", EntryPoint = "TaskQueueAddReconstruction")]
        protected extern static IntPtr AddReconstruction(IntPtr outputDir, IntPtr projDir);
        
        /// <summary>
        /// Reads a zero-terminated UTF-8 string by getting its byte length from
        /// TaskQueueXml.ZeroStringLength, copying that many bytes out of native memory and decoding
        /// them.
        /// </summary>
        static string StringFromPtr(IntPtr handle)
        {
            var length = TaskQueueXml.ZeroStringLength(handle);

            var buffer = new byte[length];
            Marshal.Copy(handle, buffer, 0, buffer.Length);
            return System.Text.Encoding.UTF8.GetString(buffer);
        }
        
        protected static string AddReconstruction(string projDir)
        {
            var pp = Encoding.UTF8.GetBytes(projDir);

            // One extra byte holds the terminator, so a 4-byte path gets a 5-byte block with the
            // zero at offset 4.
            var ptr = Marshal.AllocHGlobal(pp.Length + 1);
            Marshal.WriteByte(ptr, pp.Length, 0); /* null-terminate the buffer */
            Marshal.Copy(pp, 0, ptr, pp.Length);

            try
            {
                // The same buffer is passed as both the output and the project directory.
                var retPtr = AddReconstruction(ptr, ptr);
                return StringFromPtr(retPtr);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        private static string CommonProgramFilesx86
        {
            get
            {
                // A 64-bit process, or a 32-bit process on 64-bit Windows (where
                // PROCESSOR_ARCHITEW6432 is set), reads CommonProgramFiles(x86); otherwise it
                // reads plain CommonProgramFiles.
                if (8 == IntPtr.Size
                    || !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432")))
                {
                    return Environment.GetEnvironmentVariable("CommonProgramFiles(x86)");
                }
                return Environment.GetEnvironmentVariable("CommonProgramFiles");
            }
        }

        public static void AddReconstruction(DirectoryInfo di)
        {
            var pathEnvVariable = System.Environment.GetEnvironmentVariable("PATH");
            
            try
            {
                var subpathTaskQueue = CommonProgramFilesx86;
                subpathTaskQueue = Path.Combine(subpathTaskQueue, @"Trophy\Services\TaskQueue");
                // PATH is replaced by this one folder rather than extended, and only until the
                // finally block restores the saved value.
                System.Environment.SetEnvironmentVariable("PATH", subpathTaskQueue);

                // The string returned by the native call is discarded here.
                AddReconstruction(di.FullName);
            }
            catch(Exception e)
            {
                MessageBox.Show(e.Message);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", pathEnvVariable);
            }
        }

        #endregion win api replacement
    }
}
