/*
 * Status event contract and the flag values that a task status can take.
 */
namespace TaskQueue.Interface
{
    public interface IStatus
    {
        event StatusHandler Status;
    }

    public delegate void StatusHandler(IStatus sender, TaskStatusEventArgs args);
    
    [System.Flags]
    public enum TaskStatusInternal:ushort
    {
        Unknown = 0,
        Waiting = 1,
        Working = 2,
        Canceled = 4,
        Done = 8,
        Error = 128,
        All = Waiting | Working | Canceled | Done | Error,
        /// <summary>
        /// Marks internal states: Starting is 257 and Canceling is 258, sharing their low bits with
        /// Waiting and Working.
        /// </summary>
        Internal = 256,
        Starting = Internal | 0x1,
        Canceling = Internal | 0x2
    }
}
