using System.Collections.Generic;
using System.Threading;

namespace TaskQueue.Threads
{
  /// <summary>
  /// An extended List for threads as members
  /// </summary>
  public class ThreadCollection : List<Thread>
  {
  }
  /// <summary>
  /// Map the created thread with its IJoin  interface
  /// </summary>
  public class ThreadJoinDictionary : Dictionary<Thread, IJoin>
  {
  }
}
