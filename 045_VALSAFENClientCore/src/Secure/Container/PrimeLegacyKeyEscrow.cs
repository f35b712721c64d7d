using System;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;

namespace VALSAFEN.Client.Core.Secure.Container
{
    /// <summary>
    /// AlgId-discriminated wrap/unwrap helper for the payload of a
    /// <see cref="PrimeEscrowEnvelope"/>. Composes ECIES-P256-AES-GCM: an ephemeral P-256 keypair → ECDH → HKDF →
    /// 32-byte AEAD key → AEAD seal/open. The blob carries the blob version at offset 0 and the AlgId at offset 1;
    /// both header bytes are authenticated as AAD.
    /// </summary>
    public static class PrimeLegacyKeyEscrow
    {
        private const int GcmTagBytes = 16;

        /// <summary>
        /// Blob format version, written at offset 0 and authenticated as part of the AAD.
        /// </summary>
        public const byte BlobVersion = 2;

        /// <summary>
        /// The HKDF info string binds derived keys to this scheme and blob version; changing it
        /// makes every existing blob fail authentication.
        /// </summary>
        static readonly byte[] HkdfInfo = Encoding.ASCII.GetBytes("VALSAFEN-USP-LegacyEscrow-v2");

        // AEAD nonce for the AES-GCM inner seal/open. 12 zero bytes is the approved shape because every wrap uses a FRESH
        // ephemeral P-256 keypair, hence a fresh HKDF-derived AEAD key, so the (key, nonce) pair is never reused.
        static readonly byte[] AeadNonce = new byte[12];

        /// <summary>
        /// Blob layout: [version][AlgId][uncompressed ephemeral public key][ciphertext][16-byte
        /// tag].
        /// </summary>
        private const int HeaderLength = 2; // BlobVersion (1) + AlgId (1)

        /// <summary>Probe the leading "blob version" and "AlgId" bytes without unwrapping.</summary>
        /// <remarks>Returns false when the blob is too short to carry header, ephemeral public key and tag, or has another version.</remarks>
        public static bool TryPeekAlgId(byte[]? wrapped, out AlgId algId)
        {
            algId = default;
            // The minimum length is header + ephemeral public key + tag, which is what an empty
            // plaintext produces.
            if (wrapped == null || wrapped.Length < HeaderLength + P256.UncompressedPublicKeyLength + GcmTagBytes) return false;
            if (wrapped[0] != BlobVersion) return false;
            // The AlgId byte is cast without a range check, so callers may receive a value that is
            // not a declared member.
            algId = (AlgId)wrapped[1];
            return true;
        }

        /// <summary>Wrap plaintext for <paramref name="recipientPublicKey"/>. The
        /// <paramref name="algId"/> is written at offset 1 of the output blob.</summary>
        public static byte[] Wrap(AlgId algId, byte[] recipientPublicKey, byte[] legacyKeyPlaintext)
        {
            if (recipientPublicKey == null) throw new ArgumentNullException(nameof(recipientPublicKey));
            if (legacyKeyPlaintext == null) throw new ArgumentNullException(nameof(legacyKeyPlaintext));

            var recipientPub = P256.DecodePublicKey(recipientPublicKey);

            var ephem = P256.GenerateKeyPair();
            // A new ephemeral keypair on every call is what makes the fixed zero nonce single-use
            // per key.
            var ephemPriv = P256.DecodePrivateKey(ephem.PrivateKey);

            var aad = new byte[HeaderLength];
            aad[0] = BlobVersion;
            // The header bytes are passed as AAD, so changing the version or AlgId byte later
            // fails authentication on unwrap.
            aad[1] = (byte)algId;

            var wrapKey = DeriveWrapKey(ephemPriv, recipientPub, ephem.PublicKey);
            byte[] ct;
            try
            {
                ct = AesGcmEncrypt(wrapKey, AeadNonce, aad, legacyKeyPlaintext);
            }
            finally
            {
                Array.Clear(wrapKey, 0, wrapKey.Length);
                // The ephemeral private key is cleared right after use; only its public half goes
                // into the blob.
                Array.Clear(ephem.PrivateKey, 0, ephem.PrivateKey.Length);
            }

            // Blob size is 2 + ephemeral public key length + plaintext length + 16, because GCM
            // appends the tag to the ciphertext.
            var blob = new byte[HeaderLength + P256.UncompressedPublicKeyLength + ct.Length];
            int offset = 0;
            Buffer.BlockCopy(aad, 0, blob, offset, HeaderLength);
            offset += HeaderLength;
            Buffer.BlockCopy(ephem.PublicKey, 0, blob, offset, P256.UncompressedPublicKeyLength);
            offset += P256.UncompressedPublicKeyLength;
            Buffer.BlockCopy(ct, 0, blob, offset, ct.Length);
            return blob;
        }

        /// <summary>Unwrap a blob and return the recovered plaintext together with the
        /// AlgId carried at offset 1.</summary>
        public static byte[] Unwrap(byte[] recipientPrivateKey, byte[] wrapped, out AlgId algId)
        {
            if (recipientPrivateKey == null) throw new ArgumentNullException(nameof(recipientPrivateKey));
            if (wrapped == null) throw new ArgumentNullException(nameof(wrapped));

            if (wrapped.Length < HeaderLength + P256.UncompressedPublicKeyLength + GcmTagBytes)
                throw new CryptographicException($"Wrapped legacy-key blob too short — must be at least {HeaderLength + P256.UncompressedPublicKeyLength + GcmTagBytes} bytes (header + ephem-pub + tag).");
            if (wrapped[0] != BlobVersion)
                throw new CryptographicException(string.Format("Wrapped legacy-key blob has unsupported version 0x{0:X2}; expected 0x{1:X2}.", wrapped[0], BlobVersion));

            var aad = new byte[HeaderLength];
            // The AAD is rebuilt from the received header bytes, so they must match those used
            // when wrapping.
            Buffer.BlockCopy(wrapped, 0, aad, 0, HeaderLength);

            var ephemPubBytes = new byte[P256.UncompressedPublicKeyLength];
            Buffer.BlockCopy(wrapped, HeaderLength, ephemPubBytes, 0, P256.UncompressedPublicKeyLength);

            var ct = new byte[wrapped.Length - HeaderLength - P256.UncompressedPublicKeyLength];
            Buffer.BlockCopy(wrapped, HeaderLength + P256.UncompressedPublicKeyLength, ct, 0, ct.Length);

            var ephemPub = P256.DecodePublicKey(ephemPubBytes);
            var rPriv = P256.DecodePrivateKey(recipientPrivateKey);
            var wrapKey = DeriveWrapKey(rPriv, ephemPub, ephemPubBytes);
            try
            {
                var plaintext = AesGcmDecrypt(wrapKey, AeadNonce, aad, ct);
                // The AlgId is handed out only after the tag has verified, so a tampered header
                // never reaches the caller.
                algId = (AlgId)aad[1];
                return plaintext;
            }
            catch (InvalidCipherTextException ex)
            {
                // A GCM tag mismatch is rethrown as CryptographicException, the single failure
                // type callers catch.
                throw new CryptographicException("Wrapped legacy key failed authentication.", ex);
            }
            finally
            {
                Array.Clear(wrapKey, 0, wrapKey.Length);
            }
        }

        static byte[] DeriveWrapKey(ECPrivateKeyParameters priv, ECPublicKeyParameters pub, byte[] ephemPubBytes)
        {
            var agreement = new ECDHBasicAgreement();
            agreement.Init(priv);
            var sharedSecret = agreement.CalculateAgreement(pub);
            // The ECDH x-coordinate is left-padded to a fixed 32 bytes; without padding, a secret
            // with leading zeros would derive a different key.
            var sharedBytes = BigIntegers.AsUnsignedByteArray(32, sharedSecret);
            try
            {
                var hkdf = new HkdfBytesGenerator(new Sha256Digest());
                // The ephemeral public key bytes act as the HKDF salt, binding the derived key to
                // this blob's ephemeral key.
                hkdf.Init(new HkdfParameters(sharedBytes, ephemPubBytes, HkdfInfo));
                var key = new byte[P256.AeadKeyLength];
                hkdf.GenerateBytes(key, 0, P256.AeadKeyLength);
                return key;
            }
            finally
            {
                Array.Clear(sharedBytes, 0, sharedBytes.Length);
            }
        }

        static byte[] AesGcmEncrypt(byte[] key, byte[] nonce, byte[] aad, byte[] plaintext)
        {
            var cipher = new GcmBlockCipher(new AesEngine());
            cipher.Init(true, new AeadParameters(new KeyParameter(key), GcmTagBytes * 8, nonce, aad));
            var output = new byte[cipher.GetOutputSize(plaintext.Length)];
            int written = cipher.ProcessBytes(plaintext, 0, plaintext.Length, output, 0);
            // DoFinal writes the 16-byte tag after the ciphertext, which is why the output is
            // larger than the input.
            cipher.DoFinal(output, written);
            return output;
        }

        static byte[] AesGcmDecrypt(byte[] key, byte[] nonce, byte[] aad, byte[] ciphertextAndTag)
        {
            var cipher = new GcmBlockCipher(new AesEngine());
            cipher.Init(false, new AeadParameters(new KeyParameter(key), GcmTagBytes * 8, nonce, aad));
            var output = new byte[cipher.GetOutputSize(ciphertextAndTag.Length)];
            int written = cipher.ProcessBytes(ciphertextAndTag, 0, ciphertextAndTag.Length, output, 0);
            // On decrypt, DoFinal checks the tag and throws InvalidCipherTextException on a
            // mismatch.
            cipher.DoFinal(output, written);
            return output;
        }
    }
}
