/*
 * Owns the handle of a native XML object and moves its text in and out as UTF-8. The parameterless
 * constructor creates a new native object, FromHandle wraps an existing one, and FromString
 * creates one and then sets its text. The implicit IntPtr conversion lets an instance be passed
 * straight to the Api.TaskQueueMonitor calls. Dispose hands the handle to the native destroy call.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TaskQueueImport
{
  public class TaskQueueXml : IDisposable
  {
    #region Factory
    public static TaskQueueXml FromString(string xml)
    {
      TaskQueueXml pipe = new TaskQueueXml();
      pipe.Xml = xml;
      return pipe;
    }
    public static TaskQueueXml FromHandle(IntPtr hxml)
    {
      return new TaskQueueXml(hxml);
    }
    #endregion

    IntPtr hxml = IntPtr.Zero;
    public TaskQueueXml(IntPtr hxml) { this.hxml = hxml; }
    public TaskQueueXml()
    {
      hxml = Api.TaskQueueXml.CreateXml();
    }
    /// <summary>
    /// A null src throws a NullReferenceException.
    /// </summary>
    public static implicit operator IntPtr(TaskQueueXml src) { return src.hxml; }

    public bool IsValid { get { return IntPtr.Zero != hxml; } }
    public string Xml
    {
      get
      {
        // A zero pointer gives an empty string.
        IntPtr xml = Api.TaskQueueXml.GetXml(hxml);
        if (IntPtr.Zero == xml) return string.Empty;
        // The text ends at the first zero byte, so nothing after it is read.
        int l = Api.TaskQueueXml.ZeroStringLength(xml);
        var buffer = new byte[l];
        Marshal.Copy(xml, buffer, 0, buffer.Length);
        return Encoding.UTF8.GetString(buffer);
      }
      set
      {
        // A null value makes GetBytes throw before any memory is allocated.
        byte[] bytes = Encoding.UTF8.GetBytes(value);
        // One extra byte holds the terminator. For "ab", 2 bytes are copied and byte 2 is set to
        // 0.
        IntPtr xml = Marshal.AllocHGlobal(bytes.Length + 1);
        try
        {
          Marshal.WriteByte(xml, bytes.Length, 0);
          Marshal.Copy(bytes, 0, xml, bytes.Length);
          Api.TaskQueueXml.SetXml(hxml, xml);
        }
        finally
        {
          // The buffer is freed as soon as SetXml returns, so its pointer is invalid afterwards.
          Marshal.FreeHGlobal(xml);
        }
      }
    }
    public void Dispose()
    {
      // Dispose also destroys handles wrapped by FromHandle. hxml keeps its value afterwards, so
      // IsValid still reports true.
      Api.TaskQueueXml.DestroyXml(hxml);
    }
  }
}
