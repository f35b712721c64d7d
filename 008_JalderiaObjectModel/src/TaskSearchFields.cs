/*
 * Names task fields for searching, numbered from TaskID = 1 upward, so zero matches no field and
 * reordering changes every later value.
 */
namespace Jalderia.ObjectModel
{
    public enum TaskSearchFields : long
    {
        TaskID = 1,
        PolicyID,
        TaskTiming,
        ComputerID,
        Component,
        ParentTaskID,
        CreationTime,
        ModificationTime,
        SubtaskCount,
        State,
        Target,
        RetryCount,
        RetryType,
        RetryDelay,
        ResultStatus,
        StartTime,
        FinishTime,
        PolicyType,
        RetryComputerId
    }
}
