using System;
using System.Collections.Generic;
using System.IO;

namespace VALSAFEN.Client.Core.Tools
{
    /// <summary>
    /// A write-only stream that writes every byte to each of its sub-streams in turn; sub-streams
    /// added as owned are disposed with it.
    /// </summary>
    public class MirrorStream : Stream
    {
        private readonly List<KeyValuePair<Stream, bool>> _subStreams = new List<KeyValuePair<Stream, bool>>();

        public void AddSubStream(Stream stream, bool owns)
        {
            _subStreams.Add(new KeyValuePair<Stream, bool>(stream, owns));
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            foreach (var s in _subStreams) s.Key.Write(buffer, offset, count);
            Position += count;
        }

        public override void Flush()
        {
            foreach (var s in _subStreams) s.Key.Flush();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var s in _subStreams) if (s.Value) s.Key.Dispose();
                _subStreams.Clear();
            }

            base.Dispose(disposing);
        }

        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => Position;
        public override long Position { get; set; }
        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }
}
