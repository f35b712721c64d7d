/*
 * Write-only, non-seekable stream that queues written bytes and sends them to the server in pieces
 * of the dispenser's ChunkSize. It keeps a running CRC32 and a byte count covering only what the
 * server has confirmed. The first transfer obtains a restransfer file from the service. Every
 * upload returns the server's position, which TransferDone checks against the local length and CRC
 * before removing the bytes from the queue. On dispose, content that never filled a chunk is
 * handed to the chunk builder whole; otherwise the remainder is sent as the last chunk. In both
 * cases the final CRC and size are stored on the ServerFileEntry.
 */
using System.IO;
using System.Linq;
using Operations;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Engines;
using VALSAFEN.Client.Core.Upload;
using VALSAFEN.SharedEverywhere;

namespace VALSAFEN.Client.Core.Engine
{
    class UploadStream : Stream
    {
        private readonly ServerFileEntry serverFile;
        private readonly UploaderService service;
        private readonly ChunkQueue chunks = new ChunkQueue(1048576);
        private CRC32 crc32 = new CRC32();
        /// <summary>
        /// Count of bytes the server has confirmed. crc32 always holds the CRC of exactly these
        /// bytes, and Length adds the bytes still waiting in the queue.
        /// </summary>
        private long crc32Position;
        private bool disposed;
        /// <summary>
        /// Set when a transfer throws. After that, Write discards data and Dispose skips the final
        /// upload.
        /// </summary>
        private bool error;
        private RestransferFile restransferFile;
        /// <summary>
        /// True while Transfer runs. A Write during that time only queues its bytes, and Dispose
        /// returns without marking the stream disposed.
        /// </summary>
        private bool transfering;

        public UploadStream(ServerFileEntry serverFile, UploaderService service)
        {
            this.serverFile = serverFile;
            this.service = service;
        }

        public bool Abort { get; set; }

        public override bool CanRead
        {
            get { return false; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return true; }
        }

        public override long Length
        {
            get { return crc32Position + chunks.Length; }
        }

        /// <summary>
        /// Stored only; it is not kept in step with Length or with the data written.
        /// </summary>
        public override long Position { get; set; }

        public IRestransferFile RestrasferFile
        {
            get { return restransferFile; }
        }

        public override void Flush()
        {
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new System.NotSupportedException();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new System.NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new System.NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if(error)
                return;
            chunks.Enqueue(buffer, offset, count);
            if (transfering)
                return;

            byte[] chunk;
            // Peek returns null once fewer than ChunkSize bytes are queued, so the loop sends only
            // full chunks. Each successful Transfer dequeues what was confirmed, which lets the
            // loop move forward.
            while ((chunk = chunks.Peek(service.Dispenser.ChunkSize)) != null)
            {
                using(this.Operation("UploadeStream.Write"))
                {
                    try
                    {
                        error = false;
                        Transfer(chunk, false);
                    }
                    catch
                    {
                        // The flag is set before rethrowing, so the caller sees the exception and
                        // later writes become no-ops.
                        error = true;
                        throw;
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Dispose does nothing after an error, during a transfer, when Abort is set, or when
            // called a second time.
            if (disposed)
                return;
            if (transfering)
                return;
            if (error)
                return;
            if (Abort)
                return;

            if (disposing)
            {
                // A null restransferFile means no chunk was ever sent. The whole content is then
                // in the queue and its CRC and size are computed here.
                if (restransferFile == null)
                {
                    //file is small
                    var bytes = chunks.DequeueAll();
                    if (bytes != null && bytes.Length > 0)
                    {
                        var crc = new CRC32();
                        crc.ContinueCrc(bytes, bytes.Length);
                        serverFile.CRC32 = crc.Crc32;
                        serverFile.Size = bytes.Length;
                        service.ChunkBuilder.AddFile(serverFile, bytes);
                    }
                }
                else
                {
                    //last chunk
                    using (this.Operation("Writing last chunks"))
                    {
                        // PeekAll sends every remaining byte, which may be none, marked as the
                        // last chunk.
                        while(!Transfer(chunks.PeekAll(), true))
                        {
                        }
                        serverFile.CRC32 = crc32.Crc32;
                        // After the last chunk is confirmed the queue is empty, so Length equals
                        // crc32Position.
                        serverFile.Size = Length;
                    }
                }
            }

            disposed = true;
        }

        private bool Transfer(byte[] chunk, bool isLast)
        {
            // Captured before the retry callback so the callback can log through the same
            // operation. It may be null, hence the checks.
            var op = Operation.Current;
            transfering = true;
            try
            {
                var executor = service.ExecutorFactory.CreateExecutor();
                if (restransferFile == null)
                {
                    // The restransfer file is created only once, using the full original length
                    // and the server name, before the first chunk.
                    restransferFile = service.GetRestransferFile(serverFile.EntryHash.Entry.Length, serverFile.Name,
                                                                 executor);

                    if (op!=null)
                        op.Info("UPLOAD FILE={0} (Original={1}, Length={2})", restransferFile.ServerFilePath, serverFile.EntryHash.Entry.Path,
                                            serverFile.EntryHash.Entry.Length);
                }

                var exResPosition = new Position();
                bool useExResPosition = false;

                executor = service.ExecutorFactory.CreateExecutor();
                // The callback handles RestransferWarningException by comparing the server's
                // length with the locally confirmed length. Any other exception returns Continue.
                var position = restransferFile.Upload(chunk, crc32Position, isLast, executor,
                    exception =>
                    {
                        if (exception is RestransferWarningException)
                        {
                            // WARNING out of expected position
                            if (op != null)
                                op.Warn("Server warning: {0}", exception.Message);

                            exResPosition = restransferFile.GetPosition();

                            var diff = exResPosition.length - crc32Position;

                            if (op != null)
                                op.Warn("Remote file=[{0}] while local file=[{1} crc32({2})]", exResPosition, crc32Position, crc32.CrcStr);

                            // The server holds exactly the confirmed bytes, so this chunk did not
                            // arrive and is uploaded again.
                            if (diff == 0)
                            {
                                if (op != null)
                                    op.Info("Re-uploading chunk.");
                                return WebExecutor.ContinueActions.Continue;
                            }

                            // The server holds more than was confirmed. For example, 4,194,304
                            // confirmed against a server length of 5,242,880 gives diff 1,048,576;
                            // that many bytes from the head of the queue are checked and accepted.
                            if (diff > 0)
                            {
                                if (op != null)
                                    op.Warn("Size diff=[{0}].", diff);
                                var missingDiffBytes = chunks.Peek((int)diff);
                                if (missingDiffBytes == null)
                                {
                                    if (op != null)
                                        op.Warn(@"Cannot peek [{0}] bytes. Will peek only [{1}].", diff,chunks.Length);
                                    // With fewer queued bytes than diff, TransferDone's length
                                    // check then throws a SizeMismatchException, because the local
                                    // total stays below the server length.
                                    missingDiffBytes = chunks.PeekAll();
                                }
                                if (op != null)
                                    op.Info("Updating local crc+length with [{0}] bytes starting from [{1}] offset.",missingDiffBytes.Length,crc32Position);
                                TransferDone(missingDiffBytes, exResPosition);
                                useExResPosition = true;
                                return WebExecutor.ContinueActions.Break;                                
                            }

                            // The server holds fewer bytes than were confirmed locally.
                            throw SizeMismatchException.New(new Position(crc32Position, crc32.CrcStr), exResPosition, restransferFile.ServerFilePath, chunk.Length);

                        }
                        return WebExecutor.ContinueActions.Continue;
                    });

                // When the callback accepted the server's position, TransferDone has already run.
                // Otherwise the returned position is checked against the chunk just sent.
                if (useExResPosition)
                    position = exResPosition;
                else
                    TransferDone(chunk, position);

                if(isLast && op!=null)
                    op.Info("Final position={0}", position);

                return true;
            }
            finally
            {
                // Cleared even on failure, so later writes can start transfers again.
                transfering = false;
            }
        }

        /// <summary>
        /// Verifies the server's position by extending the confirmed CRC over the chunk, then
        /// comparing length first and CRC second. Only on a match does it advance crc32Position and
        /// crc32, report success to the dispenser, and dequeue the bytes. A mismatch throws and
        /// leaves all state unchanged.
        /// </summary>
        private void TransferDone(byte[] chunk, Position position)
        {
            // The CRC is seeded from the current value into a new instance, so crc32 itself
            // changes only after both checks pass.
            var chunkCrc32 = new CRC32(crc32.CrcU32);
            chunkCrc32.ContinueCrc(chunk, chunk.Length);

            var currentPosition = new Position(crc32Position + chunk.Length, chunkCrc32.CrcStr);
            if (currentPosition.length != position.length)
            {
                throw SizeMismatchException.New(currentPosition, position, restransferFile==null?"None":restransferFile.ServerFilePath,
                                                chunk.Length);
            }

            if (currentPosition.crc32 != position.crc32)
            {
                throw CheckSumMismatchException.New(currentPosition, position, restransferFile==null?"None":restransferFile.ServerFilePath,
                                                    chunk.Length);
            }
            crc32Position += chunk.Length;
            crc32 = chunkCrc32;
            // An empty final chunk is still checked against the server, but nothing is dequeued or
            // reported.
            if (chunk.Length > 0)
            {
                service.Dispenser.ChunkSucceed(chunk.Length);
                chunks.Dequeue(chunk.Length);
            }
        }
    }
}
