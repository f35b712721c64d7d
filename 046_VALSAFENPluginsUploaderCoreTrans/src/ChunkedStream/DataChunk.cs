using System.Linq;
using System.Runtime.CompilerServices;
using VALSAFEN.Plugins.Uploader.Core.Transfer.Calculators;

namespace VALSAFEN.Plugins.Uploader.Core.Transfer.ChunkedStream
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The data chunk.
    /// </summary>
    public sealed class DataChunk : IDisposable
    {
        /// <summary>
        /// The upload calc.
        /// </summary>
        private readonly IUploadSizeLimitCalculator _uploadSizeLimitCalculator;

        /// <summary>
        /// The buffer factory.
        /// </summary>
        private readonly WeakReference<DataBufferFactory> _bufferFactory;

        /// <summary>
        /// The data.
        /// </summary>
        private readonly Queue<DataBufferFactory.DataBuffer> _data = new Queue<DataBufferFactory.DataBuffer>();

        /// <summary>
        /// The current buffer.
        /// </summary>
        private DataBufferFactory.DataBuffer _currentBuffer;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataChunk"/> class.
        /// </summary>
        /// <param name="bufferFactory">
        /// The buffer factory.
        /// </param>
        /// <param name="buffers">
        /// The buffers.
        /// </param>
        public DataChunk(DataBufferFactory bufferFactory, IUploadSizeLimitCalculator uploadSizeLimitCalculator, IReadOnlyCollection<DataBufferFactory.DataBuffer> buffers = null)
        {
            Guard.AgainstNull(bufferFactory, nameof(bufferFactory));
            _bufferFactory = new WeakReference<DataBufferFactory>(bufferFactory);
            _uploadSizeLimitCalculator = Guard.AgainstNull(uploadSizeLimitCalculator, nameof(uploadSizeLimitCalculator));
            if (buffers == null)
            {
                // A fresh chunk takes its size limit from the calculator when it is made and
                // starts with one buffer; later limit changes do not alter this chunk.
                MaxBuffers = uploadSizeLimitCalculator.GetUploadSizeLimitInBuffers(bufferFactory.BufferSize);
                MaxSize = bufferFactory.BufferSize * MaxBuffers;
                _currentBuffer = bufferFactory.GetDataBuffer();
                _data.Enqueue(_currentBuffer);
            }
            else
            {
                // A chunk built from overflow buffers is never given fewer slots than the buffers
                // it already holds, so IsFull can be true for it at once.
                MaxBuffers = Math.Max(buffers.Count, uploadSizeLimitCalculator.GetUploadSizeLimitInBuffers(bufferFactory.BufferSize));
                MaxSize = bufferFactory.BufferSize * MaxBuffers;
                foreach (var dataBuffer in buffers)
                {
                    _data.Enqueue(dataBuffer);
                }

                // Writing continues in the last handed-over buffer, which is the only one that can
                // be partly filled.
                _currentBuffer = buffers.Last();
            }
        }

        /// <summary>
        /// Gets the size.
        /// </summary>
        public long Size => _data.Sum(item => item.Position);

        /// <summary>
        /// Gets a value indicating whether is full.
        /// </summary>
        public bool IsFull => _data.Count == MaxBuffers && _data.All(item => item.IsFull);

        /// <summary>
        /// Gets a value indicating whether is empty.
        /// </summary>
        public bool IsEmpty => !_data.Any() || _data.All(item => item.Position == 0);

        /// <summary>
        /// Gets the max buffers.
        /// </summary>
        public int MaxBuffers { get; }

        /// <summary>
        /// Gets the max size.
        /// </summary>
        public int MaxSize { get; }

        /// <summary>
        /// Gets the buffers count.
        /// </summary>
        public int BuffersCount => _data.Count;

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
        /// <returns>
        /// The remaining chunks.
        /// </returns>
        public IReadOnlyCollection<DataChunk> Write(byte[] buffer, int offset, int count)
        {
            if (!_bufferFactory.TryGetTarget(out var bufferFactory))
            {
                return Array.Empty<DataChunk>();
            }

            // Any overflow comes back as buffers that the current buffer has taken from the
            // factory.
            var newBuffers = _currentBuffer.Write(buffer, offset, count);
            if (!newBuffers.AnySafe())
            {
                return Array.Empty<DataChunk>();
            }

            var newBufferQueue = new Queue<DataBufferFactory.DataBuffer>(newBuffers);
            // Overflow buffers fill this chunk's free slots first; only what is left forms new
            // chunks.
            while (!IsFull && newBufferQueue.Any())
            {
                var newBuffer = newBufferQueue.Dequeue();
                _data.Enqueue(newBuffer);
                _currentBuffer = newBuffer;
            }

            var result = new List<DataChunk>();
            var chunkBuffers = new List<DataBufferFactory.DataBuffer>();

            // Example: with a limit of 4 buffers and 10 buffers left over, this makes chunks of 4,
            // 4 and 2, the last one still open for writes.
            var buffersLimitForChunk = _uploadSizeLimitCalculator.GetUploadSizeLimitInBuffers(bufferFactory.BufferSize);
            while (newBufferQueue.Any())
            {
                var newBuffer = newBufferQueue.Dequeue();
                chunkBuffers.Add(newBuffer);
                if (!newBufferQueue.Any() || chunkBuffers.Count >= buffersLimitForChunk)
                {
                    var chunk = new DataChunk(bufferFactory, _uploadSizeLimitCalculator, chunkBuffers);
                    result.Add(chunk);
                    chunkBuffers.Clear();
                }
            }

            return result.AsReadOnly();
        }

        /// <summary>
        /// The read.
        /// </summary>
        /// <returns>
        /// The image of the data items for sending.
        /// </returns>
        public IEnumerable<DataItem> ReadAll()
        {
            return _data.SelectMany(dataBuffer => dataBuffer.Read());
        }

        /// <summary>
        /// Try to read.
        /// </summary>
        /// <param name="startFromBuffer">
        /// The start From Buffer.
        /// </param>
        /// <param name="buffersCount">
        /// The buffers Count.
        /// </param>
        /// <returns>
        /// The image of the data items for sending.
        /// </returns>
        public IEnumerable<DataItem> Read(int startFromBuffer, int buffersCount)
        {
            // Reads a range of buffers in queue order, so a part of the chunk can be resent by
            // buffer index.
            return _data.Skip(startFromBuffer).Take(buffersCount).SelectMany(dataBuffer => dataBuffer.Read());
        }

        /// <summary>
        /// Get length in buffers.
        /// </summary>
        /// <param name="startFromBuffer">
        /// The start From Buffer.
        /// </param>
        /// <param name="buffersCount">
        /// The buffers Count.
        /// </param>
        /// <returns>
        /// The append nesessary length.
        /// </returns>
        public int GetSize(int startFromBuffer, int buffersCount)
        {
            return _data.Skip(startFromBuffer).Take(buffersCount).Sum(item => item.UsedSpace);
        }

        /// <summary>
        /// The dispose.
        /// </summary>
        public void Dispose()
        {
            _currentBuffer = null;
            // Every buffer, full or not, goes back to the factory cache; the chunk holds nothing
            // afterwards.
            _data.ForEach(item => item.Release());
            _data.Clear();
        }
    }
}
