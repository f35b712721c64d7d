using System.Collections.Generic;
using VALSAFEN.Client.Core.Engines.Domain;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    /// <summary>
    /// Provides methods to control RecoveryBatchProcessors and their group: IRecoveryBatchProcessor.
    /// </summary>
    public interface IBatchProcessorsQueue
    {

        /// <summary>
        /// Blocks until every queued processor finishes.
        /// </summary>
        void WaitAll();

        /// <summary>
        /// Pause recovery.
        /// </summary>
        void PauseAll();

        /// <summary>
        /// Resume recovery.
        /// </summary>
        void ResumeAll();

        /// <summary>
        /// Force processors that wait in next queue to run.
        /// Usually should be called where exception is possible.
        /// </summary>
        void RunAllWaiting();

        /// <summary>
        /// Provides total size of files that will be recovered. Files are all files in ALI file. 
        /// According to property is calculated {InProgressSize}.
        /// </summary>
        long TotalSize { get; }

        /// <summary>
        /// Counts files, while TotalSize counts their bytes.
        /// </summary>
        int TotalCount { get;}

        long InProgressSize { get; }

        long FailedSize { get; }

        int FailedCount { get; }

        int InProgressCount { get; }

        int CompletedCount { get; }

        long CompletedSize { get; }

        /// <summary>
        /// Provides current number of active processors (jobs).
        /// </summary>
        int ProcessorsInProgress { get; }

        /// <summary>
        /// Processors queued but not started because ThreadLimit is reached.
        /// </summary>
        int ProcessorsInWaiting { get; }

        /// <summary>
        /// Provides the number of processors that could be started at the same time.
        /// </summary>
        int ThreadLimit { get; }

        /// <summary>
        /// Snapshot of file states at call time.
        /// </summary>
        IReadOnlyCollection<FileState> GetFileStates();

        /// <summary>
        /// Appends data unit to executing queue.
        /// Called by RecoveryProcessor internals.
        /// </summary>
        /// <param name="dataUnit"></param>
        bool TryEnqueue(DataUnit dataUnit);
    }
}
