using System.Threading;

namespace TaskQueue.Threads
{
  /// <summary>
  /// A Thread handler with an abstract method that all inherited classes must implement
  /// </summary>
  /// <seealso cref="IRunnable"/>
  public abstract class ThreadHandler : IRunnable
  {
    /// <summary>
    /// Abstract method so all inherited classes must implement
    /// </summary>
    public abstract void Run();

    private const int YieldTime = 20;

    private AutoResetEvent threadStart = new AutoResetEvent(false);
    private ThreadPriority threadPriority;

    public virtual void RunAsync()
    {
      RunAsync(ThreadPriority.Normal);
    }

    /// <summary>
    /// Start the ThreadHandler in unsynchronous way
    /// </summary>
    public virtual void RunAsync(ThreadPriority priority)
    {
      // Store the priority before starting the worker, because Start reads it on that thread to
      // set its own priority.
      threadPriority = priority;
      RunDelegate asyncMethod = new RunDelegate(Start);
      // Delegate BeginInvoke runs Start on a thread-pool thread, so Run executes there rather than
      // on a dedicated thread.
      asyncMethod.BeginInvoke(null, null);
      // Blocks the caller until the worker has applied its priority; the event is auto-reset, so
      // each RunAsync call consumes exactly one Set.
      threadStart.WaitOne();
    }

    private void Start()
    {
      // The pool thread gets its own priority back once Run ends.
      ThreadPriority poolPriority = Thread.CurrentThread.Priority;
      Thread.CurrentThread.Priority = threadPriority;
      // Signal only after the priority is set, then run; the caller is released before Run
      // finishes.
      threadStart.Set();
      try
      {
        Run();
      }
      finally
      {
        Thread.CurrentThread.Priority = poolPriority;
      }
    }

    /// <summary>
    /// Yield for a time
    /// </summary>
    /// <param name="yieldTime"></param>
    public static void Yield(int yieldTime)
    {
      Thread.Sleep(yieldTime);
    }
    /// <summary>
    /// Yield the number of predefined time or 20 ms 
    /// </summary>
    public static void Yield()
    {
      Yield(YieldTime);
    }
  }
  internal delegate void RunDelegate();
}
