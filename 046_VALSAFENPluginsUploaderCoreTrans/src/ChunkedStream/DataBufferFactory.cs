namespace VALSAFEN.Plugins.Uploader.Core.Transfer.ChunkedStream
{
    using System;
    using System.Linq;
    using System.Collections.Concurrent;
    using System.Collections.Generic;

    /// <summary>
    /// The data buffer factory.
    /// </summary>
    public sealed class DataBufferFactory : IDisposable
    {
        /// <summary>
        /// The cache.
        /// </summary>
        private readonly ConcurrentStack<DataBuffer> _cache = new ConcurrentStack<DataBuffer>();

        /// <summary>
        /// Initializes a new instance of the <see cref="DataBufferFactory"/> class.
        /// </summary>
        /// <param name="bufferSize">
        /// The buffer size.
        /// </param>
        public DataBufferFactory(int bufferSize)
        {
            BufferSize = bufferSize;
        }

        /// <summary>
        /// Gets the buffer size.
        /// </summary>
        public int BufferSize { get; }

        /// <summary>
        /// The get data buffer.
        /// </summary>
        /// <returns>
        /// The <see cref="DataBuffer"/>.
        /// </returns>
        public DataBuffer GetDataBuffer()
        {
            // Buffers are reused last in, first out; a new one is made only when the cache is
            // empty.
            if (!_cache.TryPop(out var result))
            {
                return new DataBuffer(this);
            }

            return result;
        }

        /// <summary>
        /// The release.
        /// </summary>
        /// <param name="dataBuffer">
        /// The data buffer.
        /// </param>
        private void Release(DataBuffer dataBuffer)
        {
            // Only DataBuffer.Release calls this, after resetting the position, so cached buffers
            // always start empty.
            _cache.Push(dataBuffer);
        }

        /// <summary>
        /// The clear cache.
        /// </summary>
        public void ClearCache()
        {
            _cache.Clear();
        }

        /// <summary>
        /// The dispose.
        /// </summary>
        public void Dispose()
        {
            // Only buffers cached at this moment are disposed; buffers still held by chunks are
            // not touched.
            _cache.ForEach(item => item.Dispose());
            _cache.Clear();
        }

        /// <summary>
        /// The data buffer.
        /// </summary>
        public sealed class DataBuffer : IDisposable
        {
            /// <summary>
            /// The small part size.
            /// </summary>
            public const int SmallPartSize = 65536;

            /// <summary>
            /// The owner.
            /// </summary>
            private readonly WeakReference<DataBufferFactory> _owner;

            /// <summary>
            /// The small parts.
            /// </summary>
            private readonly List<byte[]> _smallParts = new List<byte[]>();

            /// <summary>
            /// Initializes a new instance of the <see cref="DataBuffer"/> class.
            /// </summary>
            /// <param name="owner">
            /// The owner.
            /// </param>
            public DataBuffer(DataBufferFactory owner)
            {
                _owner = new WeakReference<DataBufferFactory>(Guard.AgainstNull(owner, nameof(owner)));
                // Capacity is rounded down to whole 64 KiB parts, with at least one part: a buffer
                // size of 256 KiB gives 4 parts, while 100 000 bytes gives 1 part, 65 536 bytes.
                for (var i = 0; i < Math.Max(1, owner.BufferSize / SmallPartSize); i++)
                {
                    _smallParts.Add(new byte[SmallPartSize]);
                    Capacity += SmallPartSize;
                }
            }

            /// <summary>
            /// Gets the position.
            /// </summary>
            public int Position { get; private set; }

            /// <summary>
            /// Gets the capacity.
            /// </summary>
            public int Capacity { get; }

            /// <summary>
            /// Gets the free space.
            /// </summary>
            public int FreeSpace => Capacity - Position;

            /// <summary>
            /// Gets the used space.
            /// </summary>
            public int UsedSpace => Position;

            /// <summary>
            /// Gets a value indicating whether is full.
            /// </summary>
            public bool IsFull => Position == Capacity;

            /// <summary>
            /// The write raw.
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
            /// The System.Int32.
            /// </returns>
            private int WriteRaw(byte[] buffer, int offset, int count)
            {
                // Copies across the 64 KiB parts until this buffer is full or the input is used
                // up, and returns the next unread input offset rather than a count.
                while (FreeSpace > 0 && count > 0)
                {
                    // Example: at position 70 000 the index is 1 and the offset inside part 1 is 4
                    // 464, so up to 61 072 bytes fit before the next part.
                    var lowerIndex = Position / SmallPartSize;
                    var lowerPosition = Position - lowerIndex * SmallPartSize;
                    var writeSize = Math.Min(SmallPartSize - lowerPosition, count);
                    var smallPart = _smallParts[lowerIndex];
                    Array.Copy(buffer, offset, smallPart, lowerPosition, writeSize);
                    offset += writeSize;
                    count -= writeSize;
                    Position += writeSize;
                }

                return offset;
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
            /// <returns>
            /// The image of the remaining buffers.
            /// </returns>
            public IReadOnlyCollection<DataBuffer> Write(byte[] buffer, int offset, int count)
            {
                List<DataBuffer> result = null;
                var currentBuffer = this;
                // If the factory has been collected, only what fits in this buffer could be kept,
                // so an empty result is returned and nothing is written.
                if (!_owner.TryGetTarget(out var dataBufferFactory))
                {
                    return Array.Empty<DataBuffer>();
                }

                var totalCount = count;
                // When this buffer is full, more buffers are taken from the factory until all of
                // count is stored; the returned list holds only these extra buffers, not this one.
                do
                {
                    if (currentBuffer.IsFull)
                    {
                        currentBuffer = dataBufferFactory.GetDataBuffer();
                        if (result == null)
                        {
                            result = new List<DataBuffer>();
                        }

                        result.Add(currentBuffer);
                    }

                    var prevOffset = offset;
                    offset = currentBuffer.WriteRaw(buffer, offset, totalCount);
                    // WriteRaw returns an offset, so the bytes written are the difference from the
                    // previous offset.
                    totalCount -= offset - prevOffset;
                }
                while (totalCount > 0);

                if (result == null)
                {
                    return Array.Empty<DataBuffer>();
                }

                return result.AsReadOnly();
            }

            /// <summary>
            /// The read.
            /// </summary>
            /// <returns>
            /// The image of the data items for sending.
            /// </returns>
            public IEnumerable<DataItem> Read()
            {
                // Yields one item per 64 KiB part, with the last item cut to the used length; the
                // items share the underlying arrays, so they are only valid until the buffer is
                // released and reused.
                var position = 0;
                while (position < Position)
                {
                    var smallPartIndex = position / SmallPartSize;
                    var chunkLength = Math.Min(Position - position, SmallPartSize);
                    yield return DataItem.Create(_smallParts[smallPartIndex], chunkLength);
                    position += chunkLength;
                }
            }

            /// <summary>
            /// The release.
            /// </summary>
            public void Release()
            {
                // The position is reset before the buffer goes back to the cache, so reused
                // buffers start empty; if the factory is gone the buffer is simply dropped.
                Position = 0;
                if (_owner.TryGetTarget(out var dataBufferFactory))
                {
                    dataBufferFactory.Release(this);
                }
            }

            /// <summary>
            /// The dispose.
            /// </summary>
            public void Dispose()
            {
                // Clearing the parts leaves capacity unchanged, so a disposed buffer cannot take
                // further writes.
                _smallParts.Clear();
            }
        }
    }
}
