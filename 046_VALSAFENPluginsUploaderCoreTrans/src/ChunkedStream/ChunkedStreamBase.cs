using System.Linq;
using System.Security.Cryptography;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Tools.Throttling;
using DorbeVex.Client.Library.Core.Throttling;
using VALSAFEN.Plugins.Uploader.Core.Transfer.Calculators;
using VALSAFEN.SharedEverywhere;

namespace VALSAFEN.Plugins.Uploader.Core.Transfer.ChunkedStream
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using Operations;
    using Operations.Logger;
    using Force.Crc32;

    /// <summary>
    /// The chunked stream base.
    /// </summary>
    public abstract class ChunkedStreamBase : DelegatingUploadStream, IUploadStream, IHashStream, ILogged
    {
        /// <summary>
        /// The data buffer factory.
        /// </summary>
        private readonly WeakReference<DataBufferFactory> _dataBufferFactory;

        /// <summary>
        /// The upload size limit calculator.
        /// </summary>
        private readonly IUploadSizeLimitCalculator _uploadSizeLimitCalculator;

        /// <summary>
        /// The crc32.
        /// </summary>
        private readonly CRC32 _crc32 = new CRC32();

        /// <summary>
        /// The crc 32 c.
        /// </summary>
        private readonly Crc32CAlgorithm _crc32C = new Crc32CAlgorithm();

        /// <summary>
        /// The close counter.
        /// </summary>
        private long _closeCounter;

        /// <summary>
        /// The current chunk.
        /// </summary>
        private DataChunk _currentChunk;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChunkedStreamBase"/> class.
        /// </summary>
        /// <param name="uploadFileInfo">
        ///     The upload file info.
        /// </param>
        /// <param name="dataBufferFactory">
        /// The data buffer factory.
        /// </param>
        /// <param name="throttler">
        /// The throttler.
        /// </param>
        /// <param name="forceCancel">
        /// The force cancel.
        /// </param>
        /// <param name="pauseUploadEvent">
        /// The pause upload event.
        /// </param>
        /// <param name="uploadSizeLimitCalculator">
        /// The upload Size Limit Calculator.
        /// </param>
        protected ChunkedStreamBase(
            UploadFileInfoExt uploadFileInfo,
            DataBufferFactory dataBufferFactory,
            IThrottler throttler,
            CancellationToken forceCancel,
            ManualResetEventSlim pauseUploadEvent,
            IUploadSizeLimitCalculator uploadSizeLimitCalculator)
            : base(uploadFileInfo, null)
        {
            // The factory is only weakly held, so once it is collected further writes are hashed
            // and counted but no longer buffered or sent.
            Guard.AgainstNull(dataBufferFactory, nameof(dataBufferFactory));
            _uploadSizeLimitCalculator = Guard.AgainstNull(uploadSizeLimitCalculator, nameof(uploadSizeLimitCalculator));
            _dataBufferFactory = new WeakReference<DataBufferFactory>(dataBufferFactory);
            Throttler = Guard.AgainstNull(throttler, nameof(throttler));
            ForceCancel = forceCancel;
            PauseUploadEvent = Guard.AgainstNull(pauseUploadEvent, nameof(pauseUploadEvent));
            _currentChunk = new DataChunk(dataBufferFactory, uploadSizeLimitCalculator);
            // The log is taken for the runtime type, so entries carry the derived stream's name.
            Log = Context.I.LogManager.GetLog(GetType());
        }

        /// <summary>
        /// Gets the throttler.
        /// </summary>
        protected IThrottler Throttler { get; }

        /// <summary>
        /// Gets the force cancel.
        /// </summary>
        protected CancellationToken ForceCancel { get; }

        /// <summary>
        /// Gets the pause upload event.
        /// </summary>
        protected ManualResetEventSlim PauseUploadEvent { get; }

        /// <summary>
        /// Gets a value indicating whether can read.
        /// </summary>
        public override bool CanRead => false;

        /// <summary>
        /// Gets a value indicating whether can seek.
        /// </summary>
        public override bool CanSeek => false;

        /// <summary>
        /// Gets a value indicating whether can write.
        /// </summary>
        public override bool CanWrite => true;

        /// <summary>
        /// Gets the length.
        /// </summary>
        public override long Length => TotalWritten;

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <exception cref="System.NotSupportedException">This method is not supported.</exception>
        public override long Position
        {
            get
            {
                return TotalWritten;
            }

            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Gets the total raw bytes written.
        /// </summary>
        public long TotalRawWritten { get; private set; }

        /// <summary>
        /// Gets the final crc32.
        /// </summary>
        /// <returns>
        /// The System.Int32.
        /// </returns>
        public int GetFinalCrc32()
        {
            // The running CRC32 is read as is; it covers every byte passed to Write so far and can
            // be read any number of times.
            return (int)_crc32.Current;
        }

        /// <summary>
        /// Gets the final crC32 c.
        /// </summary>
        /// <returns>
        /// The System.String.
        /// </returns>
        public string GetFinalCrc32C()
        {
            // Finalising the CRC32C transform with an empty block closes it, so this should be
            // called once, after all writes; later writes or a second call go to a finished
            // transform.
            _crc32C.TransformFinalBlock(Array.Empty<byte>(), 0, 0);
            return Convert.ToBase64String(_crc32C.Hash);
        }

        /// <summary>
        /// The close.
        /// </summary>
        public override void Close()
        {
            // Only the first Close sends the pending chunk, with isLastChunk set; repeated or
            // concurrent Close calls skip the send but still reach the base Close.
            if (Interlocked.Increment(ref _closeCounter) == 1)
            {
                // The last chunk is sent even when it is partly filled or empty, so the receiving
                // side always sees a final chunk.
                SendChunkInternal(_currentChunk, true);
            }

            base.Close();
        }

        /// <summary>
        /// The validate transport hash.
        /// </summary>
        public abstract void ValidateTransportHash();

        /// <summary>
        /// As hash stream.
        /// </summary>
        IHashStream IUploadStream.AsHashStream => this;

        /// <summary>
        /// Get the seek.
        /// </summary>
        /// <param name="offset">
        /// The offset.
        /// </param>
        /// <param name="origin">
        /// The origin.
        /// </param>
        /// <exception cref="NotSupportedException">
        /// This method is not supported.
        /// </exception>
        /// <returns>
        /// The System.Int64.
        /// </returns>
        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The set length.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <exception cref="NotSupportedException">
        /// This method is not supported.
        /// </exception>
        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The read.
        /// </summary>
        /// <param name="buffer">
        /// The buffer.
        /// </param>
        /// <param name="offset">
        /// The offset.
        /// </param>
        /// <param name="count">
        /// The count.
        /// </param>
        /// <exception cref="NotSupportedException">
        /// This method is not supported.
        /// </exception>
        /// <returns>
        /// The System.Int32.
        /// </returns>
        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The write.
        /// </summary>
        /// <param name="buffer">
        /// The buffer.
        /// </param>
        /// <param name="offset">
        /// The offset.
        /// </param>
        /// <param name="count">
        /// The count.
        /// </param>
        public override void Write(byte[] buffer, int offset, int count)
        {
            // Throttling, pausing and the cancel check all run before the data is hashed, so a
            // cancelled write leaves both checksums and TotalRawWritten unchanged.
            Throttler.Throttle(count);
            // Blocks while the upload is paused; a cancel during the wait ends it with
            // OperationCanceledException.
            PauseUploadEvent.Wait(ForceCancel);
            ForceCancel.ThrowIfCancellationRequested();
            // Hashing runs before the factory check, so the checksums and TotalRawWritten always
            // cover every byte accepted, buffered or not.
            AddToHash(buffer, offset, count);

            DataBufferFactory dataBufferFactory;
            if (!_dataBufferFactory.TryGetTarget(out dataBufferFactory))
            {
                return;
            }

            // The current chunk fills its own buffers first and returns any overflow as new
            // chunks, each holding at most the current limit in buffers.
            var newChunks = _currentChunk.Write(buffer, offset, count);
            // Nothing is sent until the current chunk holds its full number of buffers, all full.
            if (!_currentChunk.IsFull)
            {
                return;
            }

            var allChunks = new List<DataChunk>
                                {
                                    _currentChunk
                                };
            if (newChunks.AnySafe())
            {
                allChunks.AddRange(newChunks);
            }

            var latestChunk = allChunks.Last();
            // If the last chunk is full as well, every chunk goes out and a fresh chunk is needed;
            // otherwise the partial last chunk stays open for later writes.
            bool nextChunkNeeded = latestChunk.IsFull;

            // Only the full chunks from the front are sent, in order; TakeWhile stops at the first
            // partial one, which is always the last.
            var chunksToUpload = allChunks.TakeWhile(dataChunk => dataChunk.IsFull);
            foreach (var dataChunk in chunksToUpload)
            {
                SendChunkInternal(dataChunk, false);
            }

            // After sending, the bytes sent plus those still held in the open chunk must equal the
            // raw bytes received; TotalWritten is expected to grow with each chunk sent.
            if (TotalWritten + latestChunk.Size != TotalRawWritten)
            {
                var exc =
                    new CheckSumMismatchException(
                        $"The size of the data sent ({TotalWritten + latestChunk.Size}) " +
                        $"does not match the size of the data received ({TotalRawWritten}");
                Log.Error(exc);
                throw exc;
            }

            // A new chunk reads the limit again, so a limit change by the calculator takes effect
            // from the next chunk.
            _currentChunk = nextChunkNeeded ? new DataChunk(dataBufferFactory, _uploadSizeLimitCalculator) : latestChunk;
        }

        /// <summary>
        /// The send chunk internal.
        /// </summary>
        /// <param name="chunk">
        /// The chunk.
        /// </param>
        /// <param name="isLastChunk">
        /// The is last chunk.
        /// </param>
        private void SendChunkInternal(DataChunk chunk, bool isLastChunk)
        {
            // The operation scope is labelled with the chunk's buffer count.
            using (this.Operation(chunk.BuffersCount))
            {
                try
                {
                    // A false result from the subclass ends the upload with
                    // ResumableUploadFailedException.
                    if (!SendNextChunk(chunk, isLastChunk))
                    {
                        throw new ResumableUploadFailedException();
                    }
                }
                finally
                {
                    // The chunk is disposed whether or not the send succeeds, which returns its
                    // buffers to the factory cache for reuse.
                    chunk.Dispose();
                }
            }
        }

        /// <summary>
        /// The add to hash.
        /// </summary>
        /// <param name="buffer">
        /// The buffer.
        /// </param>
        /// <param name="offset">
        /// The offset.
        /// </param>
        /// <param name="count">
        /// The count.
        /// </param>
        private void AddToHash(byte[] buffer, int offset, int count)
        {
            _crc32.ContinueCrc(buffer, offset, count);
            _crc32C.TransformBlock(buffer, offset, count, null, 0);
            TotalRawWritten += count;
        }

        /// <summary>
        /// The send next chunk.
        /// </summary>
        /// <param name="chunk">
        /// The chunk.
        /// </param>
        /// <param name="isLastChunk">
        /// The is last chunk.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        protected abstract bool SendNextChunk(DataChunk chunk, bool isLastChunk);

        /// <summary>
        /// The dispose.
        /// </summary>
        /// <param name="disposing">
        /// The disposing.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            Flush();

            // Releases the buffers of the unsent current chunk back to the cache.
            _currentChunk?.Dispose();

            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Get the log.
        /// </summary>
        public ILog Log { get; }
    }
}
