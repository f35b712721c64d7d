/*
 * Wraps a target stream and forwards every read, write, seek and length call to it. The target can
 * be given in the constructor or attached later, once, with SetTargetStream. Bytes read and
 * written are counted as they pass through, and HashStream derives from this class to hash written
 * bytes as well. Until a target is set, the capability flags are false and Length and Position
 * read 0, while Read, Write, Seek and SetLength throw TargetStreamNotSetException.
 */
using System;
using System.IO;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Contracts.BackupServer.RDSS;
using VALSAFEN.SharedEverywhere;

namespace VALSAFEN.Plugins.Uploader.Core.Transfer
{
    public class DelegatingUploadStream : Stream, IUploadStream
    {
        private Stream _stream;

        public DelegatingUploadStream(UploadFileInfoExt uploadFileInfo, Stream stream = null)
        {
            UploadFileInfo = Guard.AgainstNull(uploadFileInfo, nameof(uploadFileInfo));
            _stream = stream;
        }

        public bool IsTargetStreamSet => _stream != null;

        public override bool CanRead => IsTargetStreamSet && _stream.CanRead;
        public override bool CanSeek => IsTargetStreamSet && _stream.CanSeek;
        public override bool CanWrite => IsTargetStreamSet && _stream.CanWrite;
        public override long Length => IsTargetStreamSet ? _stream.Length : 0;

        public override long Position
        {
            get => IsTargetStreamSet ? _stream.Position : 0;
            set => _stream.Position = value;
        }
        public long TotalRead { get; private set; }
        public UploadFileInfoExt UploadFileInfo { get; }
        /// <summary>
        /// A plain delegating stream does not hash; HashStream overrides this to return itself.
        /// </summary>
        public virtual IHashStream AsHashStream => throw new NotSupportedException();
        public DelegatingUploadStream AsDelegatingStream => this;
        public long TotalWritten { get; private set; }

        /// <summary>
        /// A second call, or a call after the constructor received a target, throws
        /// TargetStreamAlreadySetException, so the target cannot be replaced.
        /// </summary>
        public void SetTargetStream(Stream stream)
        {
            if (IsTargetStreamSet)
                throw new TargetStreamAlreadySetException();
            _stream = stream;
        }

        public override void Flush()
        {
            _stream?.Flush();
        }

        /// <summary>
        /// Closes the target too: a web request's body ends only when its stream is closed.
        /// </summary>
        public override void Close()
        {
            _stream?.Close();
            base.Close();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            CheckStream();
            return _stream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            CheckStream();
            _stream.SetLength(value);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            CheckStream();
            var read = _stream.Read(buffer, offset, count);
            // TotalRead adds what the target actually returned, which may be less than count and
            // is 0 at the end of the stream.
            IncrementRead(read);
            return read;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            CheckStream();
            _stream.Write(buffer, offset, count);
            // Adds the count only after the target accepts the write, so TotalWritten is the sum
            // of all successful Write calls.
            IncrementWritten(count);
        }

        private void CheckStream()
        {
            if (!IsTargetStreamSet)
                throw new TargetStreamNotSetException();
        }

        protected void IncrementWritten(long count)
        {
            TotalWritten += count;
        }

        protected void IncrementRead(long count)
        {
            TotalRead += count;
        }
    }
}
