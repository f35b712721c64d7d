using System.Collections.Generic;

namespace VALSAFEN.Client.Core.Engine.Batcher
{
    /// <summary>
    /// Splits the hashed files into batches for processing.
    /// </summary>
    interface IFileBatcher
    {
        /// <summary>
        /// batch is the most entries put in each list. Results come lazily as the caller
        /// enumerates.
        /// </summary>
        IEnumerable<List<FileEntryHash>> TakeNext(int batch);
    }
}
