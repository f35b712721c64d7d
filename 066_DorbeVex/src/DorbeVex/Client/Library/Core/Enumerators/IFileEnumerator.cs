/*
 * Yields files as a sequence of read-only DataUnit batches, shaped by a batch count threshold, a
 * large-file size threshold and a per-batch limit on large files.
 */
namespace DorbeVex.Client.Library.Core.Enumerators
{
    using VALSAFEN.Client.Core.Domain;
    using VALSAFEN.Client.Core.Engines.Domain;
    using System.Collections.Generic;

    public interface IFileEnumerator
    {
        /// <summary>
        /// Errors met while enumerating go to the supplied IFileErrorHandler.
        /// </summary>
        IEnumerable<IReadOnlyCollection<DataUnit>> NextFiles( int batchCountThreshold, long largeFileThreshold,
                                                              int largeFilesPerBatchThreshold,
                                                              IFileErrorHandler errorHandler );
    }
}
