using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using VALSAFEN.Client.Core.DB.Repositories.Protect;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using VALSAFEN.Client.Core.Domain.FileTree;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engine.Batcher;
using VALSAFEN.Client.Core.Engine.Events;
using VALSAFEN.Client.Core.Helpers;

namespace VALSAFEN.Client.Core.Engine
{
    /// <summary>
    /// De-duplication stage. It listens for file events and errors and passes unique hashes on.
    /// </summary>
    public interface IDeDupService: IFileEventListener, IFileErrorListener, IDisposable
    {
        /// <summary>
        /// Hashes that still need uploading. The uploader takes them from this blocking queue.
        /// </summary>
        BlockingCollection<FileEntryHash> UploadHashesQueue { get; }
        IFileEvents FileEvents { get; }

        /// <summary>
        /// Entries found to be duplicates, which are not uploaded again.
        /// </summary>
        List<FileEntryHash> Duplicates { get; }
        /// <summary>
        /// Starts consuming with the given web executor. Dispose stops the stage.
        /// </summary>
        void Start(WebExecutor executor);
    }
}
