using System;
using System.Collections.Concurrent;
using VALSAFEN.Client.Core.DB.Repositories.Protect;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engine.Batcher;
using VALSAFEN.Client.Core.Engine.Events;
using VALSAFEN.Client.Core.Helpers;

namespace VALSAFEN.Client.Core.Engine
{
    /// <summary>
    /// Hashing stage. It computes SHA-256 hashes and feeds the de-duplication queue.
    /// </summary>
    public interface ISha256Service : IDisposable
    {
        void Start(WebExecutor executor);

        IFileEvents FileEvents { get; }
        /// <summary>
        /// The output queue read by the de-duplication stage.
        /// </summary>
        BlockingCollection<FileEntryHash> DeDupQueue { get; }
    }
}
