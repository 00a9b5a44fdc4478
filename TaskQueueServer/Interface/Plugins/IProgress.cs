/*
 * Plugin task contracts: a task runs through Process, reports progress, status, results and log
 * messages, and exposes a Cancel flag.
 */
namespace TaskQueue.Interface.Plugins
{
    public interface ICancelable
    {
        bool Cancel { get; set; }
    }

    public interface IProgress : ICancelable
    {
        event ProgressHandler Progress;
    }

    public interface ITask : IProgress, ICancelable, IStatus, IResult, IEntry, ILog
    {
        void Process();
        string Params { get; set; }
    }

    public interface IEntry
    {
    }

    public delegate void ProgressHandler(IProgress sender, ProgressEventArgs args);
}
