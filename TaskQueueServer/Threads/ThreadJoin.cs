using System;
using System.Collections.Generic;
using System.Threading;

namespace TaskQueue.Threads
{
  /// <summary>
  ///  The ThreadJoin to provide a join for every thread created by ThreadHandler
  /// </summary>
  public class ThreadJoin
  {
    private object threadJoinLocker = new object();
    private ThreadJoinDictionary threadJoin = new ThreadJoinDictionary();

    /// <summary>
    /// Add a thread to Join collection
    /// </summary>
    /// <param name="thread">The thread to add</param>
    /// <param name="join">To Join the thread</param>
    public void Add(Thread thread, IJoin join)
    {
      lock (threadJoinLocker)
      {
        // Dictionary.Add throws if the same thread is added twice.
        threadJoin.Add(thread, join);
      }
    }
    /// <summary>
    /// remove thread from Join Collection
    /// </summary>
    /// <param name="thread">The thread to remove</param>
    /// <returns>the IJoin</returns>
    public IJoin Remove(Thread thread)
    {
      IJoin join = null;
      lock (threadJoinLocker)
      {
        // The indexer throws KeyNotFoundException when the thread was never added, so call Exists
        // first if that can happen.
        join = threadJoin[thread];
        threadJoin.Remove(thread);
      }
      return join;
    }
    /// <summary>
    /// Check if thread is in collection 
    /// </summary>
    /// <param name="thread">the thread to check</param>
    /// <returns>true if thread is found otherwise false</returns>
    public Boolean Exists(Thread thread)
    {
      Boolean exists = false;
      lock (threadJoinLocker)
      {
        exists = threadJoin.ContainsKey(thread);
      }
      return exists;
    }
    /// <summary>
    /// Fetch the IJoin with the thread
    /// </summary>
    /// <param name="thread">the thread to find the IJoin for</param>
    /// <returns>the IJoin founden</returns>
    public IJoin From(Thread thread)
    {
      IJoin join = null;
      // The check and the read are one step under the lock, so a Remove can not come between them.
      lock (threadJoinLocker)
      {
        threadJoin.TryGetValue(thread, out join);
      }
      return join;
    }
  }
}
