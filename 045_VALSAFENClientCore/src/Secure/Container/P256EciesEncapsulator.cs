using System;
using System.Security.Cryptography;

namespace VALSAFEN.Client.Core.Secure.Container
{
    /// <summary>
    /// <see cref="IKeyEncapsulator"/> for <see cref="AlgId.P256EciesAesGcm"/>: wraps a 32-byte data key with
    /// <see cref="PrimeLegacyKeyEscrow"/> (ephemeral P-256 ECDH, HKDF, AES-GCM), so every wrapped key has the same size.
    /// </summary>
    public sealed class P256EciesEncapsulator : IKeyEncapsulator
    {
        public const int DekLength = 32;

        public AlgId AlgId => AlgId.P256EciesAesGcm;

        // header (version, AlgId) + ephemeral public key + encrypted data key + GCM tag
        public int WrappedSize => 2 + P256.UncompressedPublicKeyLength + DekLength + 16;

        public byte[] Wrap(byte[] recipientPublicKey, byte[] dek)
        {
            if (dek == null) throw new ArgumentNullException(nameof(dek));
            if (dek.Length != DekLength) throw new ArgumentException($"Data key must be {DekLength} bytes.", nameof(dek));
            return PrimeLegacyKeyEscrow.Wrap(AlgId, recipientPublicKey, dek);
        }

        public byte[] Unwrap(byte[] recipientPrivateKey, byte[] wrapped)
        {
            if (wrapped == null) throw new ArgumentNullException(nameof(wrapped));
            if (wrapped.Length != WrappedSize) throw new CryptographicException("Wrapped data key has the wrong size.");

            var dek = PrimeLegacyKeyEscrow.Unwrap(recipientPrivateKey, wrapped, out var algId);
            if (algId != AlgId)
            {
                Array.Clear(dek, 0, dek.Length);
                throw new CryptographicException("Wrapped data key was sealed under another AlgId.");
            }
            return dek;
        }
    }
}
