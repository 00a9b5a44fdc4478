/*
 * Defines the numeric message ids that every trace-log call carries, grouped in blocks of one
 * hundred per subsystem, and the three verbosity levels attached to each trace entry.
 */
namespace TaskQueue.Core
{
    public enum MessageId  
    {
        TaskQueueCoreId = 10000,
        TaskQueueCoreFatalError = 10001,
        TaskQueueCoreRessource = 10002,

        //Services
        Services = 10100,
        /// <summary>
        /// ServiceUnknown shares the block base 10100, so the ids that follow run 10101 to 10104.
        /// </summary>
        ServiceUnknown = Services ,
        ServiceStart ,
        ServiceStop ,
        ServiceSuspend ,
        ServiceResume ,

        // Request
        Requests = 10200,
        /// <summary>
        /// Request ids start one above their base, at 10201; the task block does the same, up to
        /// TaskMaxAttemptsReached at 10311.
        /// </summary>
        RequestProcess = Requests + 1,
        RequestTaskQueue ,
        RequestPlugin ,
        RequestMacro ,
        RequestSequence ,

        // task processing
        Tasks = 10300,
        TaskQueueRunnerStart = Tasks + 1,
        TaskQueueRunnerStop ,
        TaskProcessing ,
        TaskProcessingParam ,
        TaskProcessingPlugin ,
        TaskProcessingFatalError ,
        TaskCanceled ,
        TaskVolTempFails,
        TaskProjectionRemoved,
        TaskRemoveMovePrivateTask,
        TaskMaxAttemptsReached
    };

    /// <summary>
    /// Trace priority of a message: V0 always wanted, V2 the most detailed.
    /// </summary>
    public enum Verbose
    {
        V0,
        V1,
        V2
    }
}
