using System;
using System.Collections.Generic;
using System.Linq;
using VALSAFEN.Plugins.Uploader.Core.Transfer.ChunkedStream;

namespace VALSAFEN.Plugins.Uploader.S3Cloud.Transfer.TransportStreams
{
    /// <summary>
    /// Keeps a whole payload in pooled buffers of a DataBufferFactory until it is sent in one
    /// request; Dispose gives the buffers back.
    /// </summary>
    public sealed class BufferedPayloadCollector : IDisposable
    {
        private readonly DataBufferFactory _bufferFactory;
        private readonly List<DataBufferFactory.DataBuffer> _buffers = new List<DataBufferFactory.DataBuffer>();

        public BufferedPayloadCollector(DataBufferFactory bufferFactory)
        {
            _bufferFactory = Guard.AgainstNull(bufferFactory, nameof(bufferFactory));
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            if (count <= 0)
            {
                return;
            }

            if (_buffers.Count == 0)
            {
                _buffers.Add(_bufferFactory.GetDataBuffer());
            }

            _buffers.AddRange(_buffers[_buffers.Count - 1].Write(buffer, offset, count));
        }

        /// <summary>
        /// A stream over the bytes written so far, valid until Dispose.
        /// </summary>
        public SegmentedReadOnlyStream OpenRead()
        {
            return new SegmentedReadOnlyStream(_buffers.SelectMany(item => item.Read()).ToList());
        }

        public void Dispose()
        {
            foreach (var buffer in _buffers)
            {
                buffer.Release();
            }

            _buffers.Clear();
        }
    }
}
