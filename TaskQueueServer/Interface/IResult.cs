/*
 * Event contract through which a component announces a result to subscribers.
 */
namespace TaskQueue.Interface
{
    public interface IResult
    {
        event ResultHandler Result;
    }

    public delegate void ResultHandler(IResult sender, ResultEventArgs args);
}
