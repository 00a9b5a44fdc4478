/*
 * Contracts for building request objects from message strings and processing them into output.
 */
namespace TaskQueue
{
    public interface IFactory<T>
    {
        T CreateRequest(string message);
    }

    public interface IRequest : IRequest<string, string>
    {
        string Process(string message);
    }

    public interface IRequestFactory : IFactory<IRequest>
    {
        /// <summary>
        /// Redeclared with new, hiding the inherited generic method.
        /// </summary>
        new IRequest CreateRequest(string message);
    }


    public interface IRequest<I, O>
    {
        O Process(I message);
    }
}
