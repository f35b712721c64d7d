using System;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Secure.Container;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;

namespace VALSAFEN.Client.Core.Engines.Migration
{
    /// <summary>
    /// The public half of a migration artifact key: the key's id and its public key (a 65-byte
    /// uncompressed point, as a standard base64 string).
    /// </summary>
    public class MigrationKey
    {
        /// <summary>
        /// An uncompressed P-256 point is 0x04 followed by a 32-byte X and a 32-byte Y, which makes
        /// 65 bytes.
        /// </summary>
        private const int PublicKeyLength = 65;
        private const byte UncompressedPointPrefix = 0x04;

        private readonly byte[] _publicKey;

        private MigrationKey(string keyId, byte[] publicKey)
        {
            KeyId = keyId;
            _publicKey = publicKey;
        }

        public string KeyId { get; }

        /// <summary>
        /// Null when there is not a complete, well-formed key to act on.
        /// </summary>
        public static MigrationKey TryRead(string keyId, string publicKeyBase64)
        {
            if(string.IsNullOrEmpty(keyId) || string.IsNullOrEmpty(publicKeyBase64))
            {
                return null;
            }

            byte[] publicKey;

            try
            {
                // Invalid base64 yields null rather than an exception, in keeping with the other
                // refusals here.
                publicKey = Convert.FromBase64String(publicKeyBase64);
            }
            catch(FormatException)
            {
                return null;
            }

            // Only the length and the leading byte are checked; whether the point lies on the
            // curve is not tested here.
            if(publicKey.Length != PublicKeyLength || publicKey[0] != UncompressedPointPrefix)
            {
                return null;
            }

            return new MigrationKey(keyId, publicKey);
        }

        /// <summary>
        /// Builds the envelope key for this key, using P-256 ECIES.
        /// </summary>
        public PrimeEnvelopeEncKey ToEncKey()
        {
            return new PrimeEnvelopeEncKey(_publicKey, null, new P256EciesEncapsulator());
        }
    }
}
