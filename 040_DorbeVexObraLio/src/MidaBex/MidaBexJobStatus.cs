/*
 * Lists the states of a MidaBex job; Unknown comes first, so it is zero and the default value.
 */
namespace DorbeVex.ObraLio.MidaBex
{
    public enum MidaBexJobStatus
    {
        Unknown,
        Init,
        Initialized,
        Queued,
        Running,
        Aborting,
        Aborted,
        Failed,
        Failedqueued,
        Completed,
        Completedqueued,
        Deleted,
        Expired,
        Disabled
    }
}
