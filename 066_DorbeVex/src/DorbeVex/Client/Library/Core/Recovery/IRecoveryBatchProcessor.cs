/*
 * One recovery batch: units are added with AddToBatch, Recover runs the batch, and Pause and
 * Resume control it. Its count and size pairs mirror those on IBatchProcessorsQueue. As an
 * IRecoveryProcessor it also receives the per-file callbacks.
 */
namespace DorbeVex.Client.Library.Core.Recovery
{
    using VALSAFEN.Client.Core.Domain;
    using VALSAFEN.Client.Core.Engines.Domain;
    using DorbeVex.ObraLio.Contracts;
    using System;

    public interface IRecoveryBatchProcessor : IRecoveryProcessor
    {
        string UncompressDirectoryPath { get; }

        /// <summary>
        /// The only counter with a setter, so code outside the processor can update it.
        /// </summary>
        long InProgressSize { get; set; }

        long Id { get; }

        /// <summary>
        /// Runs a caller-supplied delegate and returns a bool.
        /// </summary>
        bool ExecuteOverrideAction( Func<bool> overrideAction );

        RecoveryFileNameResolver FileNameResolver { get; }

        void AddToBatch( DataUnit dataUnit );

        int TotalCount { get; }
        long TotalSize { get; }

        void Pause();
        void Resume();

        int CompletedCount { get; }

        long CompletedSize { get; }

        int FailedCount { get; }

        long FailedSize { get; }

        FileState FileState { get; }

        void Recover();
    }
}
