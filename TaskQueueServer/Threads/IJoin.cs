/*
 * A runnable unit that also exposes a RunDone event to subscribers.
 */
namespace TaskQueue.Threads
{
    public interface IJoin : IRunnable
    {
        event System.EventHandler RunDone;
    }

    public interface IRunnable
    {
        void Run();
    }
}
