/*
 * Contracts for services that start and stop, report readiness, and may be suspended and resumed.
 */
namespace TaskQueue.Services
{
    public interface IResumable
    {
        void Suspend();
        void Resume();
    }

    public interface IService
    {
        void Start();
        void Stop();
        bool ServiceReady { get; set; }
    }
}
