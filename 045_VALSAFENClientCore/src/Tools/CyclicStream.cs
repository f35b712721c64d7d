/*
 * A write-only stream that forwards each write to an optional output stream and keeps a copy of
 * the newest bytes in a CyclicByteBuffer, available through ToArray. Reading, seeking and resizing
 * throw NotSupportedException.
 */
using System;
using System.IO;

namespace VALSAFEN.Client.Core.Tools
{
    public class CyclicStream : Stream
    {
        private readonly Stream _output;
        private readonly CyclicByteBuffer _buffer;

        /// <summary>
        /// Virtual, so a derived stream can supply its own cut position; here it is where the
        /// retained tail begins in the written data.
        /// </summary>
        protected virtual long CutOffset => _buffer.CutOffset;

        public CyclicStream(int bufferSize, int maxOverUsageTimes, Stream output = null)
        {
            _output = output;
            _buffer = new CyclicByteBuffer(bufferSize, maxOverUsageTimes);
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }


        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // With no output stream, writes are only captured in the buffer.
            _output?.Write(buffer, offset, count);

            // The written bytes are copied because the buffer keeps the array reference, and
            // callers may reuse their array, whole or in part.
            var remainer = new byte[count];
            Array.Copy(buffer, offset, remainer, 0, count);
            buffer = remainer;

            _buffer.Add(buffer);
        }

        public byte[] ToArray()
        {
            return _buffer.ToArray();
        }

        #region Overrides of Stream

        public override bool CanRead => false;

        public override bool CanSeek => false;

        public override bool CanWrite => true;

        public override long Length => Position;

        public override long Position { get; set; }

        #endregion

        /// <summary>
        /// Counts every byte written since creation, including bytes the buffer no longer holds.
        /// </summary>
        public long TotalWritten => _buffer.AddedSize;
    }
}
