using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using DorbeVex.Client.Library.AppServices;
using DorbeVex.Client.Library.Tools;
using Xunit;

namespace VALSAFEN.Tests
{
    // 066 Client/Library helpers: the file-exists checks the backup-set filters use for wildcard
    // file lists, and the AES-256 algorithm the crypto factory hands out.
    public class DorbeVexLibraryToolsTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "dvlib-" + Guid.NewGuid().ToString("N"));

        public DorbeVexLibraryToolsTests()
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllText(Path.Combine(_folder, "backup.bak"), "x");
            File.WriteAllText(Path.Combine(_folder, "ab.txt"), "x");
            Directory.CreateDirectory(Path.Combine(_folder, "dir.bak"));
        }

        public void Dispose() => Directory.Delete(_folder, true);

        [Theory]
        [InlineData("backup.bak", true)]
        [InlineData("BACKUP.BAK", true)]      // names compare case-insensitively
        [InlineData("*.bak", true)]           // * matches any run of characters
        [InlineData("?.txt", false)]          // ? matches exactly one character
        [InlineData("??.txt", true)]
        [InlineData("dir.bak", false)]        // a folder never counts as a file
        [InlineData("missing.txt", false)]
        public void ExistsExMatchesFileNamesAndWildcards(string name, bool expected)
        {
            Assert.Equal(expected, FileExistsChecker.ExistsEx(Path.Combine(_folder, name)));
        }

        [Fact]
        public void ExistsExAnswersFalseForAMissingLocalFolderAndEmptyPath()
        {
            Assert.False(FileExistsChecker.ExistsEx(Path.Combine(_folder, "nofolder", "a.txt")));
            Assert.False(FileExistsChecker.ExistsEx(""));
        }

        [Fact]
        public void CachedCheckReusesTheFolderListingUntilAnotherFolderIsAsked()
        {
            var checker = new FileExistsChecker();
            var late = Path.Combine(_folder, "late.txt");
            Assert.True(checker.ExistsExWithCache(Path.Combine(_folder, "ab.txt")));

            File.WriteAllText(late, "x");
            Assert.False(checker.ExistsExWithCache(late));        // same folder: the listing is reused

            var other = Path.Combine(_folder, "sub");
            Directory.CreateDirectory(other);
            Assert.False(checker.ExistsExWithCache(Path.Combine(other, "none.txt")));
            Assert.True(checker.ExistsExWithCache(late));         // folder changed: listed again
        }

        [Fact]
        public void Aes256RoundTripsOnlyWithTheSameKey()
        {
            var factory = new CryptoAlgorithmFactory();
            var plain = Encoding.UTF8.GetBytes("backup set password");
            byte[] cipher;
            using (var alg = factory.NewAes256("key-one"))
            using (var enc = alg.CreateEncryptor())
                cipher = enc.TransformFinalBlock(plain, 0, plain.Length);

            using (var alg = factory.NewAes256("key-one"))
            using (var dec = alg.CreateDecryptor())
                Assert.Equal(plain, dec.TransformFinalBlock(cipher, 0, cipher.Length));

            Assert.Throws<ArgumentNullException>(() => factory.NewAes256(""));
            using (var alg = factory.NewAes256("key-two"))
            using (var dec = alg.CreateDecryptor())
            {
                byte[] other = null;
                try { other = dec.TransformFinalBlock(cipher, 0, cipher.Length); }
                catch (CryptographicException) { }
                Assert.NotEqual(plain, other);
            }
        }
    }
}
