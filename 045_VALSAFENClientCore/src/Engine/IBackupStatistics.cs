using System;
using System.Collections.Generic;
using VALSAFEN.Client.Core.Helpers;

namespace VALSAFEN.Client.Core.Engine
{
    /// <summary>
    /// Counters and outcome of one backup run, read while it runs and after it ends.
    /// </summary>
    public interface IBackupStatistics
    {
        Total FilesFailed { get; }
        Total FilesProtected { get; }
        Total FilesSkipped { get; }
        Total FilesTransfered { get; }
        Total FilesUnchanged { get; }

        long TotalSizeProcessed { get; }
        /// <summary>
        /// Bytes still in transfer, counted apart from TotalSizeProcessed.
        /// </summary>
        long BeingUploadedFilesSize { get; }

        bool IsCanceled { get; }

        bool IsFailed { get; }
        Exception Error { get; }

        string Summary { get; }

        /// <summary>
        /// Failures are grouped by a string key. top = -1 means return every group.
        /// </summary>
        KeyValuePair<string, List<string>>[] GetFails(int top = -1);
        string[] GetUnavailableNetworkShares();
        string[] GetFilesFoundByRetentionPolicy();
        long FilesRemoveByRetentionPolicy { get; }

        /// <summary>
        /// Ends the run. Pass null when there was no error, or the exception that stopped it.
        /// </summary>
        void SetCompleted(Exception ex);

        DateTime BackupStarted { get; }

        /// <summary>
        /// Meaningful only once SetCompleted has been called.
        /// </summary>
        DateTime BackupCompleted { get; }
    }
}
