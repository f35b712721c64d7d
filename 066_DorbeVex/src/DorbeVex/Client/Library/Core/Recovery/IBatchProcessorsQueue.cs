/*
 * A queue of recovery batch processors. Data units are offered with TryEnqueue, and the processors
 * are run, paused, resumed or waited on as a group. Aggregate totals, in-progress, completed and
 * failed figures come in pairs of a long byte size and an int count, together with processor and
 * thread-limit figures and per-file states.
 */
namespace DorbeVex.Client.Library.Core.Recovery
{
    using VALSAFEN.Client.Core.Domain;
    using VALSAFEN.Client.Core.Engines.Domain;
    using DorbeVex.ObraLio.Contracts;
    using System.Collections.Generic;

    public interface IBatchProcessorsQueue
    {
        void WaitAll();

        void PauseAll();

        void ResumeAll();

        /// <summary>
        /// RunAllWaiting and WaitAll are separate calls, so starting the waiting processors does
        /// not by itself block the caller.
        /// </summary>
        void RunAllWaiting();

        long TotalSize { get; }

        int TotalCount { get; }

        long InProgressSize { get; }

        long FailedSize { get; }

        int FailedCount { get; }

        int InProgressCount { get; }

        int CompletedCount { get; }

        long CompletedSize { get; }

        int ProcessorsInProgress { get; }

        int ProcessorsInWaiting { get; }

        int ThreadLimit { get; }

        IReadOnlyCollection<FileState> GetFileStates();

        /// <summary>
        /// Returns a bool, so a unit can be refused and callers need to check the result.
        /// </summary>
        bool TryEnqueue( DataUnit dataUnit );
    }
}
