using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using DorbeVex.Client.Library.Core.Throttling;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Plugins.Uploader.Core.Transfer;
using VALSAFEN.Plugins.Uploader.Core.Transfer.Calculators;
using VALSAFEN.Plugins.Uploader.Core.Transfer.ChunkedStream;
using VALSAFEN.SharedEverywhere;
using Xunit;

namespace VALSAFEN.Tests
{
    // 046, the upload core of the cloud plug-ins: the checksum and target-stream rules of its
    // upload streams.
    public class CloudUploadTests
    {
        private sealed class CheckedStream : HashStream
        {
            public CheckedStream(Stream target) : base(new UploadFileInfoExt(null, "path"), target) { }

            public override void ValidateTransportHash() { }
        }

        // The CRC32 covers exactly the bytes handed on to the target, also when a write starts
        // inside its buffer.
        [Fact]
        public void HashStreamHashesOnlyTheWrittenSlice()
        {
            var target = new MemoryStream();
            var stream = new CheckedStream(target);
            var data = Encoding.ASCII.GetBytes("xx123456789yy");

            stream.Write(data, 2, 9);

            Assert.Equal("123456789", Encoding.ASCII.GetString(target.ToArray()));
            Assert.Equal(unchecked((int)0xCBF43926), stream.GetFinalCrc32());
            Assert.Equal(9, stream.TotalWritten);
        }

        // An upload stream writes only once its target is set, and its target is set once.
        [Fact]
        public void UploadStreamNeedsOneTargetStream()
        {
            var stream = new DelegatingUploadStream(new UploadFileInfoExt(null, "path"));

            Assert.Throws<TargetStreamNotSetException>(() => stream.Write(new byte[1], 0, 1));
            stream.SetTargetStream(new MemoryStream());
            stream.Write(new byte[3], 0, 3);
            Assert.Throws<TargetStreamAlreadySetException>(() => stream.SetTargetStream(new MemoryStream()));
            Assert.Equal(3, stream.TotalWritten);
        }

        private sealed class NoThrottle : IThrottler
        {
            public void Throttle(long bytes) { }
            public void ApplySettings(IThrottlerSettings throttlerSettings) { }
            public bool IsSwitchedOn() => false;
            public IThrottlerSettings Settings => null;
            public void Dispose() { }
        }

        private sealed class TwoBuffersLimit : IUploadSizeLimitCalculator
        {
            public long UploadSizeLimit => 2 * 65536;
            public void Failed(long size) { }
            public void Succeeded(long size) { }
            public int GetUploadSizeLimitInBuffers(int bufferSize) => 2;
            public void Dispose() { }
        }

        // Stands for the storage side: keeps what each chunk carries.
        private sealed class CollectingStream : ChunkedStreamBase
        {
            public readonly MemoryStream Received = new MemoryStream();
            public readonly List<bool> LastFlags = new List<bool>();
            public bool Accept = true;

            public CollectingStream(DataBufferFactory factory)
                : base(new UploadFileInfoExt(null, "path"), factory, new NoThrottle(), CancellationToken.None,
                    new ManualResetEventSlim(true), new TwoBuffersLimit()) { }

            public override void ValidateTransportHash() { }

            protected override bool SendNextChunk(DataChunk chunk, bool isLastChunk)
            {
                if (!Accept) return false;
                foreach (var item in chunk.ReadAll()) Received.Write(item.Data, 0, item.Length);
                IncrementWritten(chunk.Size);
                LastFlags.Add(isLastChunk);
                return true;
            }
        }

        // Full chunks go out while writing and the rest as the last chunk on Close: the storage
        // gets every byte in order, and the CRC32 covers them all.
        [Fact]
        public void ChunkedStreamSendsFullChunksThenTheLastOnClose()
        {
            var factory = new DataBufferFactory(65536);
            var stream = new CollectingStream(factory);
            var data = Enumerable.Range(0, 300000).Select(i => (byte)(i * 7)).ToArray();

            stream.Write(data, 0, 100000);
            stream.Write(data, 100000, 200000);
            Assert.Equal(new[] { false, false }, stream.LastFlags);
            stream.Close();

            Assert.Equal(new[] { false, false, true }, stream.LastFlags);
            Assert.Equal(data, stream.Received.ToArray());
            var crc = new CRC32();
            crc.ContinueCrc(data, 0, data.Length);
            Assert.Equal(crc.Crc32, stream.GetFinalCrc32());
        }

        // A chunk the storage does not take ends the upload: it has to start again.
        [Fact]
        public void ChunkedStreamFailsWhenAChunkIsRefused()
        {
            var stream = new CollectingStream(new DataBufferFactory(65536)) { Accept = false };

            Assert.Throws<ResumableUploadFailedException>(() => stream.Write(new byte[200000], 0, 200000));
        }
    }
}
