/*
 * Job states for the MidaBex engine, each pinned to a fixed integer from Unknown at 0 to Disabled
 * at 13; Failedqueued and Completedqueued sit beside Failed and Completed.
 */
namespace VALSAFEN.Client.Core.Engines.Backup.MidaBex
{
    /// <summary>
    /// http://wiki.storagecraft.com/display/KB/SPX+Command+Line+Options
    /// </summary>
    public enum MidaBexJobStatus
    {
        Unknown = 0,
        Init = 1,
        Initialized = 2,
        Queued = 3,
        Running = 4,
        Aborting = 5,
        Aborted = 6,
        Failed = 7,
        Failedqueued = 8,
        Completed = 9,
        Completedqueued = 10,
        Deleted = 11,
        Expired = 12,
        Disabled = 13
    }
}
