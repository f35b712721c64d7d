using System;
using System.IO;
using System.Runtime.InteropServices;
using DorbeVex.Integration.Ace;
using Xunit;

namespace VALSAFEN.Tests
{
    // 034/061 ACE: the unace library is a stand-in here, so an extraction runs the wrapper's error path.
    public class IntegrationAceTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ace-" + Guid.NewGuid().ToString("N"));

        public IntegrationAceTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        // A file that is not an ACE archive is refused: the library's error callback answers "not an
        // ACE archive" and the extraction reports failure, so nothing is written.
        [Fact]
        public void ExtractingAFileThatIsNotAnAceArchiveFails()
        {
            var archive = Path.Combine(_dir, "notes.ace");
            File.WriteAllText(archive, "plain text, not an archive");
            var target = Path.Combine(_dir, "out");
            Directory.CreateDirectory(target);

            var ace = new AceWrap();
            Assert.True(ace.CallAceInitDll(target));
            Assert.False(ace.CallAceExtract(archive, target, 0));

            new AceArchiver().ExtractFile(archive, target);
            Assert.Empty(Directory.GetFileSystemEntries(target));
        }

        // The ACE compressor (AceV2.dll) is not here either, so packing a file fails: an archive
        // already at the target path is kept, not deleted.
        [Fact]
        public void FailedCompressionKeepsTheExistingArchive()
        {
            var file = Path.Combine(_dir, "notes.txt");
            File.WriteAllText(file, "new notes");
            var archive = Path.Combine(_dir, "notes.ace");
            File.WriteAllText(archive, "old archive");

            Record.Exception(() => new AceArchiver().CompressFile(file, archive));
            Assert.Equal("old archive", File.ReadAllText(archive));

            // The add structure's VolumeSize is the native 4-byte int, so SFXName follows 4 bytes on.
            var add = typeof(AceFnc.sACEAddStruc);
            Assert.Equal(4, Marshal.OffsetOf(add, "SFXName").ToInt32() - Marshal.OffsetOf(add, "VolumeSize").ToInt32());
        }
    }
}
