using System;
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    /// <summary>
    /// This processor is designed to work in parallel with {FileCount} files.
    /// </summary>
    public interface IRecoveryBatchProcessor : IRecoveryProcessor
    {
        string UncompressDirectoryPath { get; }
        /// <summary>
        /// Settable so progress of a partly downloaded file can be counted.
        /// </summary>
        long InProgressSize { get; set; }
        /// <summary>
        /// Unique identifier
        /// </summary>
        long Id { get; }

        /// <summary>
        /// Runs the override action chosen for a conflicting file and returns its result.
        /// </summary>
        bool ExecuteOverrideAction(Func<bool> overrideAction);

        RecoveryFileNameResolver FileNameResolver { get;  }

        /// <summary>
        /// Adds a unit to this batch before Recover runs.
        /// </summary>
        void AddToBatch(DataUnit dataUnit);

        int TotalCount { get; }
        long TotalSize { get; }

        void Pause();
        void Resume();

        int CompletedCount { get; }
        long CompletedSize { get; }

        int FailedCount { get; }
        long FailedSize { get; }

        FileState FileState { get; }

        /// <summary>
        /// Отвечаем за распаковку xcompress по-файлово. В данной версии файлы -- это ВЕРСИИ файлов, сохраненные в бэкап.
        /// </summary>
        void Recover();
    }
}
