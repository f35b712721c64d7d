using System;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace VALSAFEN.Client.Core.Secure.Container
{
    /// <summary>
    /// Convenient mode: the endpoint's P-256 private key wrapped under a passphrase (PBKDF2-SHA256, AES-GCM).
    /// The result is base64 of [version][salt][nonce][ciphertext + tag]. A wrong passphrase or a damaged blob
    /// throws <see cref="CryptographicException"/>; bad base64 throws <see cref="FormatException"/>.
    /// </summary>
    public static class EnvelopeKeyMaterial
    {
        const byte WrapVersion = 1;
        const int SaltLength = 16, NonceLength = 12, TagBytes = 16, Iterations = 100000;

        public static string WrapForConvenient(byte[] privateKey, string passphrase)
        {
            if (privateKey == null) throw new ArgumentNullException(nameof(privateKey));
            if (passphrase == null) throw new ArgumentNullException(nameof(passphrase));

            var salt = new byte[SaltLength];
            var nonce = new byte[NonceLength];
            using (var random = new RNGCryptoServiceProvider())
            {
                random.GetBytes(salt);
                random.GetBytes(nonce);
            }
            var key = DeriveKey(passphrase, salt);
            try
            {
                var ct = Process(true, key, nonce, privateKey);
                var blob = new byte[1 + SaltLength + NonceLength + ct.Length];
                blob[0] = WrapVersion;
                Buffer.BlockCopy(salt, 0, blob, 1, SaltLength);
                Buffer.BlockCopy(nonce, 0, blob, 1 + SaltLength, NonceLength);
                Buffer.BlockCopy(ct, 0, blob, 1 + SaltLength + NonceLength, ct.Length);
                return Convert.ToBase64String(blob);
            }
            finally
            {
                Array.Clear(key, 0, key.Length);
            }
        }

        public static byte[] UnwrapForConvenient(string wrapped, string passphrase)
        {
            if (wrapped == null) throw new ArgumentNullException(nameof(wrapped));
            if (passphrase == null) throw new ArgumentNullException(nameof(passphrase));

            var blob = Convert.FromBase64String(wrapped);
            if (blob.Length < 1 + SaltLength + NonceLength + TagBytes || blob[0] != WrapVersion)
                throw new CryptographicException("Wrapped private key has an unknown format.");

            var salt = new byte[SaltLength];
            var nonce = new byte[NonceLength];
            var ct = new byte[blob.Length - 1 - SaltLength - NonceLength];
            Buffer.BlockCopy(blob, 1, salt, 0, SaltLength);
            Buffer.BlockCopy(blob, 1 + SaltLength, nonce, 0, NonceLength);
            Buffer.BlockCopy(blob, 1 + SaltLength + NonceLength, ct, 0, ct.Length);

            var key = DeriveKey(passphrase, salt);
            try
            {
                return Process(false, key, nonce, ct);
            }
            catch (InvalidCipherTextException ex)
            {
                throw new CryptographicException("Wrong passphrase or damaged wrapped private key.", ex);
            }
            finally
            {
                Array.Clear(key, 0, key.Length);
            }
        }

        static byte[] DeriveKey(string passphrase, byte[] salt)
        {
            var generator = new Pkcs5S2ParametersGenerator(new Sha256Digest());
            generator.Init(Encoding.UTF8.GetBytes(passphrase), salt, Iterations);
            return ((KeyParameter)generator.GenerateDerivedMacParameters(P256.AeadKeyLength * 8)).GetKey();
        }

        static byte[] Process(bool encrypt, byte[] key, byte[] nonce, byte[] input)
        {
            var cipher = new GcmBlockCipher(new AesEngine());
            cipher.Init(encrypt, new AeadParameters(new KeyParameter(key), TagBytes * 8, nonce, new[] { WrapVersion }));
            var output = new byte[cipher.GetOutputSize(input.Length)];
            int written = cipher.ProcessBytes(input, 0, input.Length, output, 0);
            cipher.DoFinal(output, written);
            return output;
        }
    }
}
