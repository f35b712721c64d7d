using System.IO;
using System.Text;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Plugins.Uploader.Core.Transfer;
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
    }
}
