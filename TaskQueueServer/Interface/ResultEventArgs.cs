/*
 * Result event arguments that carry no data beyond the base EventArgs.
 */
namespace TaskQueue.Interface
{
    public class ResultEventArgs : System.EventArgs
    {
    }
}
