using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VALSAFEN.Plugins.Uploader.Core.Transfer.ChunkedStream;

namespace VALSAFEN.Plugins.Uploader.S3Cloud.Transfer.TransportStreams
{
    /// <summary>
    /// A read-only, seekable stream over a row of data items, read as one run of bytes.
    /// </summary>
    public sealed class SegmentedReadOnlyStream : Stream
    {
        private readonly IReadOnlyList<DataItem> _items;
        private readonly long _length;
        private long _position;

        public SegmentedReadOnlyStream(IReadOnlyList<DataItem> items)
        {
            _items = Guard.AgainstNull(items, nameof(items));
            _length = items.Sum(item => (long)item.Length);
        }

        public override bool CanRead => true;
        public override bool CanSeek => true;
        public override bool CanWrite => false;
        public override long Length => _length;

        public override long Position
        {
            get => _position;
            set => Seek(value, SeekOrigin.Begin);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            var read = 0;
            long start = 0;
            foreach (var item in _items)
            {
                if (count == 0)
                {
                    break;
                }

                var end = start + item.Length;
                if (_position < end)
                {
                    var from = (int)(_position - start);
                    var size = Math.Min(item.Length - from, count);
                    Array.Copy(item.Data, from, buffer, offset, size);
                    offset += size;
                    count -= size;
                    read += size;
                    _position += size;
                }

                start = end;
            }

            return read;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            var position = origin == SeekOrigin.Begin ? offset : origin == SeekOrigin.Current ? _position + offset : _length + offset;
            if (position < 0 || position > _length)
            {
                throw new ArgumentOutOfRangeException(nameof(offset));
            }

            _position = position;
            return _position;
        }

        public override void Flush()
        {
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException("SetLength");
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException("Write");
        }
    }
}
