/*
 * Encrypts or decrypts a byte payload under a passphrase, and derives a per-account salt for that
 * work. Transform stretches the passphrase with PBKDF2 into an AES-256 key, then XORs the payload
 * with AES-CTR keystream. The keystream comes from an ECB encryptor applied to counter blocks, so
 * running the same input through twice with the same passphrase and salt gives back the original.
 * DeriveStableSalt hashes the login and user id and expands that hash through HKDF-SHA256, so a
 * caller can recompute the salt from account identity alone. Derived keys and intermediate secrets
 * are zeroed after use.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace PresentationLibW.ViewModel.AccountTypeSelection
{
    /// <summary>
    /// Default mnemonic-transfer cipher: PBKDF2-HMAC-SHA256 (600 000 iterations) over the operator
    /// passphrase yields a 256-bit AES-CTR key, and the payload is XORed under that key's keystream.
    ///
    /// <para>Encrypt and decrypt are the same operation. <see cref="DeriveStableSalt"/> provides a
    /// 16-byte HKDF salt derived from the account login and user id.</para>
    /// </summary>
    public sealed class MnemonicPassphraseCipher
    {
        private const int PbKdf2Iterations = 600000;
        private const int AesKeyBytes = 32;
        private const int SaltBytes = 16;
        private const string HkdfInfo = "USP-encmnemonic-v1";

        /// <summary>XORs <paramref name="payload"/> with the keystream derived from the passphrase and salt.</summary>
        public byte[] Transform(byte[] payload, string passphrase, byte[] salt)
        {
            if (payload == null)
            {
                throw new ArgumentNullException(nameof(payload));
            }

            if (passphrase == null)
            {
                throw new ArgumentNullException(nameof(passphrase));
            }

            if (salt == null)
            {
                throw new ArgumentNullException(nameof(salt));
            }

            // Nothing here detects a wrong passphrase or salt; the result is just different bytes
            // of the same length.
            var key = DeriveAesKey(passphrase, salt);
            try
            {
                return AesCtrXor(key, payload);
            }
            finally
            {
                // The key is zeroed even when the AES step throws.
                Array.Clear(key, 0, key.Length);
            }
        }

        /// <summary>
        /// Derives a 16-byte deterministic HKDF salt from the account identity
        /// (login + userId), so it can be recomputed at restore time.
        /// </summary>
        /// <param name="login">Account login / email.</param>
        /// <param name="userId">Account UserId GUID as text.</param>
        /// <returns>16-byte deterministic salt.</returns>
        public byte[] DeriveStableSalt(string login, string userId)
        {
            if (login == null)
            {
                throw new ArgumentNullException(nameof(login));
            }

            if (userId == null)
            {
                throw new ArgumentNullException(nameof(userId));
            }

            byte[] ikm;
            using (var sha = SHA256.Create())
            {
                // The separator keeps the two parts apart, so "ab|c" and "a|bc" hash differently.
                ikm = sha.ComputeHash(Encoding.UTF8.GetBytes(login + "|" + userId));
            }

            try
            {
                // With an empty HKDF salt and fixed info bytes, the same login and user id always
                // give the same 16 bytes.
                return HkdfSha256(ikm, Array.Empty<byte>(), Encoding.UTF8.GetBytes(HkdfInfo), SaltBytes);
            }
            finally
            {
                Array.Clear(ikm, 0, ikm.Length);
            }
        }

        private static byte[] DeriveAesKey(string passphrase, byte[] salt)
        {
            // Changing the iteration count or the hash changes every derived key, so earlier
            // output would no longer reverse with this code.
            using (var kdf = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(passphrase), salt,
                       PbKdf2Iterations, HashAlgorithmName.SHA256))
            {
                return kdf.GetBytes(AesKeyBytes);
            }
        }

        private static byte[] AesCtrXor(byte[] key, byte[] payload)
        {
            using (var aes = Aes.Create())
            using (var encryptor = ConfigureCtrEncryptor(aes, key))
            {
                var output = new byte[payload.Length];
                var counter = new byte[SaltBytes];
                var keystream = new byte[SaltBytes];
                // Ceiling division: a 40-byte payload needs (40 + 15) / 16 = 3 blocks, and the
                // last block supplies 8 bytes. An empty payload needs 0 blocks and returns an
                // empty array.
                var blockCount = (payload.Length + SaltBytes - 1) / SaltBytes;
                for (var block = 0; block < blockCount; block++)
                {
                    WriteBigEndianCounter(counter, block);
                    // Encrypting one counter block in ECB mode with no padding is the raw AES
                    // block function, giving 16 keystream bytes.
                    encryptor.TransformBlock(counter, 0, SaltBytes, keystream, 0);
                    var offset = block * SaltBytes;
                    var take = Math.Min(SaltBytes, payload.Length - offset);
                    for (var i = 0; i < take; i++)
                    {
                        output[offset + i] = (byte)(payload[offset + i] ^ keystream[i]);
                    }
                }

                // Keystream bytes are cleared once the last block has been used.
                Array.Clear(keystream, 0, keystream.Length);
                return output;
            }
        }

        private static ICryptoTransform ConfigureCtrEncryptor(Aes aes, byte[] key)
        {
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.None;
            // A 32-byte key means AES-256.
            aes.KeySize = AesKeyBytes * 8;
            aes.Key = key;
            return aes.CreateEncryptor();
        }

        private static void WriteBigEndianCounter(byte[] counter, int blockIndex)
        {
            for (var i = 0; i < SaltBytes - 4; i++)
            {
                counter[i] = 0;
            }

            // The counter is 12 zero bytes followed by the block index in big-endian order,
            // starting at 0. Block 1 ends 00 00 00 01 and block 256 ends 00 00 01 00. SaltBytes
            // also serves here as the 16-byte AES block length.
            counter[SaltBytes - 4] = (byte)((blockIndex >> 24) & 0xFF);
            counter[SaltBytes - 3] = (byte)((blockIndex >> 16) & 0xFF);
            counter[SaltBytes - 2] = (byte)((blockIndex >> 8) & 0xFF);
            counter[SaltBytes - 1] = (byte)(blockIndex & 0xFF);
        }

        private static byte[] HkdfSha256(byte[] ikm, byte[] salt, byte[] info, int length)
        {
            byte[] prk;
            // HKDF extract step: an empty salt is replaced by 32 zero bytes, the hash length, as
            // HKDF specifies when no salt is given.
            using (var extract = new HMACSHA256(salt.Length == 0 ? new byte[32] : salt))
            {
                prk = extract.ComputeHash(ikm);
            }

            try
            {
                var okm = new byte[length];
                var previous = Array.Empty<byte>();
                var written = 0;
                byte counter = 1;
                using (var expand = new HMACSHA256(prk))
                {
                    while (written < length)
                    {
                        // Expand step: each block is HMAC(prk, previous block followed by info
                        // followed by the counter), with the counter starting at 1. For the 16
                        // bytes requested here, one round is enough and its first 16 bytes are
                        // kept.
                        var input = new byte[previous.Length + info.Length + 1];
                        Buffer.BlockCopy(previous, 0, input, 0, previous.Length);
                        Buffer.BlockCopy(info, 0, input, previous.Length, info.Length);
                        input[input.Length - 1] = counter;

                        previous = expand.ComputeHash(input);
                        var take = Math.Min(previous.Length, length - written);
                        Buffer.BlockCopy(previous, 0, okm, written, take);
                        written += take;
                        counter++;
                    }
                }

                return okm;
            }
            finally
            {
                // The pseudorandom key is zeroed on every exit.
                Array.Clear(prk, 0, prk.Length);
            }
        }
    }
}
