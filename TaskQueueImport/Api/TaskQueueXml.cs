/*
 * Binds the native create, destroy, get and set calls for an XML holder object, and adds a helper
 * that measures a zero-terminated byte string. The wrapper TaskQueueImport.TaskQueueXml drives
 * these calls.
 */
using System;
using System.Runtime.InteropServices;

namespace TaskQueueImport.Api
{
  public class TaskQueueXml
  {
    private const string DllName = "reconstruction3D.dll";
    [DllImport(DllName, EntryPoint = "ReconstructionXMLCreate")]
    public static extern IntPtr CreateXml();

    [DllImport(DllName, EntryPoint = "ReconstructionXMLDestroy")]
    public static extern void DestroyXml(IntPtr hxml);

    [DllImport(DllName, EntryPoint = "ReconstructionXMLGet")]
    public static extern IntPtr GetXml(IntPtr hxml);

    [DllImport(DllName, EntryPoint = "ReconstructionXMLSet")]
    public static extern void SetXml(IntPtr hxml, IntPtr xml);

    /// <summary>
    /// Counts the bytes before the first zero byte, so the bytes 'a', 'b', 0 give 2. A null pointer
    /// gives 0. The assembly must be compiled with unsafe code enabled.
    /// </summary>
    public static unsafe int ZeroStringLength(IntPtr data)
    {
      int l = 0;
      void* p = data.ToPointer();
      if (null != p)
      {
        byte* pp = (byte*)p;
        while (pp[l] != 0) ++l;
      }
      return l;
    }
  }
}
