using System;

namespace TaskQueue.Threads
{
  /// <summary>
  /// Generic runnable for to run a IRunnable in a thread
  /// </summary>
  public class ThreadRunner : ThreadHandler, IRunnable
  {
    private IRunnable runnable;

    /// <summary>
    /// Conviniet static method for to start a IRunnable as asynchronous thread
    /// </summary>
    /// <param name="runnable">the IRunnable to run asynchronous</param>
    public static void RunAsync(IRunnable runnable, System.Threading.ThreadPriority priority)
    {
      // A null runnable is silently ignored here, whereas the constructor throws for it.
      if (runnable == null)
        return;
      new ThreadRunner(runnable).RunAsync(priority);
    }

    public static void RunAsync(IRunnable runnable)
    {
      RunAsync(runnable, System.Threading.ThreadPriority.Normal);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ThreadRunner"/> class.
    /// </summary>
    /// <param name="runnable">The runnable.</param>
    public ThreadRunner(IRunnable runnable)
    {
      if (runnable == null)
        throw new ArgumentNullException("runnable");
      this.runnable = runnable;
    }
    /// <summary>
    /// Run the encapsulated runnable and print any exception to console
    /// </summary>
    public override void Run()
    {
      // Exceptions are caught so a failing runnable does not end the pool thread; only the message
      // reaches the console and the caller is never told.
      try
      {
        runnable.Run();
      }
      catch (Exception ex)
      {
        Console.WriteLine(ex.Message);
      }
    }
  }
}
