using System.Security.Cryptography;
using System.Text;
using VALSAFEN.SharedEverywhere;
using Xunit;

namespace VALSAFEN.Tests
{
    // 060's StringEncryption, which keeps stored passwords (image stream
    // folders, network credentials) and AccountCreator's token passwords.
    public class SharedPiecesStandInsTests
    {
        [Fact]
        public void StringEncryptionGivesTheTextBackWithTheSamePassPhrase()
        {
            var stored = StringEncryption.Encrypt("s3cret pass");
            Assert.NotEqual("s3cret pass", stored);
            Assert.Equal("s3cret pass", StringEncryption.Decrypt(stored, null));

            var keyed = StringEncryption.Encrypt("s3cret pass", "RESU");
            Assert.NotEqual(stored, keyed);
            Assert.Equal("s3cret pass", StringEncryption.Decrypt(keyed, "RESU"));

            // Nothing stored reads back as empty text.
            Assert.Equal(string.Empty, StringEncryption.Decrypt(null));
        }

        // The key is the MD5 of the pass phrase, computed by the managed MD5Algorithm so that other
        // services holding the same pass phrase derive the same key.
        [Fact]
        public void Md5AlgorithmMatchesTheStandardDigest()
        {
            var data = Encoding.UTF8.GetBytes("{PASS-PHRASE-PLACEHOLDER} and some more bytes to span a block of sixty-four");
            using (var md5 = MD5.Create())
                Assert.Equal(md5.ComputeHash(data), new MD5Algorithm().ComputeHash(data));
        }
    }
}
