using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Secure.Container;

namespace VALSAFEN.Client.Core.Secure
{
    /// <summary>
    /// <see cref="IEncKey"/> wrapper around the UltraSafe Prime envelope. Backup writes through
    /// <see cref="OpenEncryptingStream"/>, which seals to the recipient public key;
    /// restore reads through <see cref="OpenDecryptingStream"/>, which needs the recipient private key.
    /// </summary>
    public sealed class PrimeEnvelopeEncKey : IEncKey, IStreamingEncKey
    {
        readonly byte[] _recipientPublicKey;
        readonly byte[]? _recipientPrivateKey;
        readonly IKeyEncapsulator _encapsulator;
        readonly IReadOnlyDictionary<AlgId, IKeyEncapsulator> _registry;

        /// <summary>
        /// The caller supplies the recipient public key and the
        /// <see cref="IKeyEncapsulator"/> that will seal it. The decryption registry holds only that encapsulator.
        /// </summary>
        public PrimeEnvelopeEncKey(byte[] recipientPublicKey, byte[]? recipientPrivateKey, IKeyEncapsulator encapsulator)
            : this(recipientPublicKey, recipientPrivateKey, encapsulator, new Dictionary<AlgId, IKeyEncapsulator> { { encapsulator.AlgId, encapsulator } })
        {
        }

        /// <summary>
        /// Seals on <paramref name="encapsulator"/> but accepts a wider decryption <paramref name="decryptionRegistry"/>
        /// so an envelope that declares a different AlgId can still be opened.
        /// </summary>
        public PrimeEnvelopeEncKey(byte[] recipientPublicKey, byte[]? recipientPrivateKey, IKeyEncapsulator encapsulator, IReadOnlyDictionary<AlgId, IKeyEncapsulator> decryptionRegistry)
        {
            if (recipientPublicKey == null) throw new ArgumentNullException(nameof(recipientPublicKey));
            if (encapsulator == null) throw new ArgumentNullException(nameof(encapsulator));
            if (decryptionRegistry == null) throw new ArgumentNullException(nameof(decryptionRegistry));

            _recipientPublicKey = recipientPublicKey;
            // The private key may be null; encrypting still works, and only OpenDecryptingStream
            // refuses.
            _recipientPrivateKey = recipientPrivateKey;
            _encapsulator = encapsulator;
            _registry = decryptionRegistry;
        }

        public Stream OpenEncryptingStream(Stream output, WebExecutor executor)
        {
            if (output == null) throw new ArgumentNullException(nameof(output));
            // leaveOpen keeps the caller's stream open after the envelope stream is disposed.
            return new EnvelopeWriteStream(output, _recipientPublicKey, _encapsulator, leaveOpen: true);
        }

        public Stream OpenDecryptingStream(Stream input, WebExecutor executor)
        {
            if (input == null) throw new ArgumentNullException(nameof(input));
            if (_recipientPrivateKey == null)
                throw new CryptographicException("UltraSafe Prime private key is not available on this endpoint; restore requires the user to provide the recovery key first.");
            return new EnvelopeReadStream(input, _recipientPrivateKey, _registry, leaveOpen: true);
        }

        /// <summary>SHA-256 of the recipient public key, as hex.</summary>
        public string GetSecretHash()
        {
            // The hash is of the public key only, so it can identify the key without exposing
            // anything secret.
            using (var sha = SHA256.Create())
                return HexHelper.ToHex(sha.ComputeHash(_recipientPublicKey));
        }

        // Prime envelopes are public-key envelopes, not symmetric secrets — these methods are not supported.
        public SecureString GetSecret(WebExecutor executor) => throw new NotSupportedException("UltraSafe Prime envelopes have no per-account symmetric secret; use OpenEncryptingStream/OpenDecryptingStream instead.");
        public ICryptoTransform GetEncryptor(WebExecutor executor) => throw new NotSupportedException("UltraSafe Prime envelopes are not block ciphers; use OpenEncryptingStream instead.");
        public ICryptoTransform GetDecryptor(WebExecutor executor) => throw new NotSupportedException("UltraSafe Prime envelopes are not block ciphers; use OpenDecryptingStream instead.");
    }
}
