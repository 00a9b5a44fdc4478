/*
 * Declares a parameterless callback type that returns a string.
 */
namespace TaskQueue.Requests
{
    public delegate string ProcessCommand();
}
