/*
 * Yields data units in batches.
 */
using System.Collections.Generic;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Tools;

namespace VALSAFEN.Client.Core.Engines.Backup.Enumerators
{
    public interface IFileEnumerator
    {
        /// <summary>
        /// Each yielded collection is one batch. The three thresholds, the VSS snapshot and the
        /// error handler are passed on each call rather than held by the enumerator.
        /// </summary>
        IEnumerable<IReadOnlyCollection<DataUnit>> NextFiles(int batchCountThreshold, long largeFileThreshold,
            int largeFilesPerBatchThreshold,
            VssSnapshot vss, IFileErrorHandler errorHandler);
    }
}
