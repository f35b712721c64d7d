/*
 * A read-only view of recovery progress: sizes and counts for total, in-progress, completed and
 * failed work, processor and thread figures, elapsed time, throughput as ints, CPU usage, the run
 * id, a failure flag and per-file states.
 */
namespace DorbeVex.Client.Library.Core.Recovery
{
    using DorbeVex.ObraLio.Contracts;
    using System;

    public interface IRecoveryProgress
    {
        long TotalSize { get; }
        long CompletedSize { get; }
        long InProgressSize { get; }
        int TotalCount { get; }

        int InProgressCount { get; }
        int CompletedCount { get; }

        long FailedSize { get; }

        int FailedCount { get; }

        int ProcessorsInProgress { get; }

        int ProcessorsInWaiting { get; }

        int ThreadLimit { get; }

        TimeSpan RecoveryTime { get; }

        int TotalKBPs { get; }

        int CurrentKBPs { get; }

        int CpuUsage { get; }
        string RecoveryId { get; }
        bool IsFailed { get; }

        /// <summary>
        /// Given as an array, unlike the IReadOnlyCollection returned by the queue's GetFileStates.
        /// </summary>
        FileState[] FileStates { get; }
    }
}
