/*
 * Lets a component raise log events carrying a severity level and message text to subscribers.
 */
namespace TaskQueue.Interface
{
    public interface ILog
    {
        event LogHandler Log;
    }

    public delegate void LogHandler(ILog sender, LogEventArgs args);

    public enum LogLevel
    {
        Info,
        Warning,
        Error
    }

    public class LogEventArgs : System.EventArgs
    {
        public LogEventArgs(LogLevel level, string message)
        {
            Level = level;
            Message = message;
        }

        /// <summary>
        /// Set only by the constructor and read-only to other code.
        /// </summary>
        public LogLevel Level { get; private set; }
        public string Message { get; private set; }
    }
}
