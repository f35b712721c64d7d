using System;
using System.Collections.Concurrent;
using System.Net;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engine.Chunks;
using VALSAFEN.Client.Core.Upload;
using VALSAFEN.Client.Core.Engine.Events;
using VALSAFEN.Client.Core.Helpers;

namespace VALSAFEN.Client.Core.Engine
{
    /// <summary>
    /// Chunked upload stage. The dispenser sets how big each chunk is.
    /// </summary>
    internal interface IUploaderService
    {
        FileEvents FileEvents { get; }

        IWebProxy UploadProxy { get; }
        Uri UploadUri { get; }

        IChunkDispenser Dispenser { get; }
        ChunkBuilder<ServerFileEntry> ChunkBuilder { get; }
        IWebExecutorFactory ExecutorFactory { get; }
        /// <summary>
        /// Finish signals that no more work will come. Start runs until the token is cancelled.
        /// </summary>
        void Finish();
        void Start(System.Threading.CancellationToken cancel);

        /// <summary>
        /// Opens a resumable server file of the given size to upload into.
        /// </summary>
        RestransferFile GetRestransferFile(long size, string name, WebExecutor executor);
    }
}
