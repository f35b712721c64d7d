using System;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    public interface IRecoveryProgress
    {
        /// <summary>
        /// Provides total size of files that will be recovered. Files are all files in ALI file. 
        /// According to property is calculated {InProgressSize}.
        /// </summary>
        long TotalSize { get; }

        /// <summary>
        /// Provides total size of files that are successfully downloaded and un-archived.
        /// </summary>
        long CompletedSize { get; }

        /// <summary>
        /// Provides total size of files that are downloaded and un-archived + partly downloaded.
        /// </summary>
        long InProgressSize { get; }

        int TotalCount { get; }

        int InProgressCount { get; }

        int CompletedCount { get; }


        /// <summary>
        /// Failed bytes are not included in CompletedSize.
        /// </summary>
        long FailedSize { get; }

        int FailedCount { get; }

        /// <summary>
        /// Provides current number of active processors (jobs).
        /// </summary>
        int ProcessorsInProgress { get; }

        int ProcessorsInWaiting { get; }

        /// <summary>
        /// Provides the number of processors that could be started at the same time.
        /// </summary>
        int ThreadLimit { get; }

        TimeSpan RecoveryTime { get; }
        /// <summary>
        /// TotalKBPs is the average over the whole run; CurrentKBPs is the recent rate.
        /// </summary>
        int TotalKBPs { get; }
        int CurrentKBPs { get; }
        int CpuUsage { get; }
        string RecoveryId { get; }
        bool IsFailed { get; }
        /// <summary>
        /// File states only for completed recoveries
        /// </summary>
        FileState[] FileStates { get; }
    }
}
