/*
 * Builds a P-256 endpoint key set for an account, either freshly generated or rebuilt from an
 * existing private key, in Convenient mode (private key wrapped under a passphrase) or Strict mode
 * (no wrapped key). The four static factories check their input, derive the Base64 public key and,
 * for Convenient, the wrapped private key, then hand everything to the private constructor.
 * ApplyTo serializes this state into a protected envelope on the account settings. Dispose zeroes
 * the private and legacy key bytes, so call ApplyTo first.
 */
using System;
using VALSAFEN.Client.Core.AccountManagement.User;

namespace VALSAFEN.Client.Core.Secure.Container
{
    public sealed class PrimeAccountSetup : IDisposable
    {
        public byte[] PrivateKey { get; }
        public byte[] PublicKey { get; }
        public string PublicKeyBase64 { get; }
        public PrimeEndpointMode EndpointMode { get; }
        public string WrappedPrivateKey { get; }
        public byte[] LegacyKeyPlaintext { get; }

        /// <summary>
        /// Each array is cloned, so the instance owns its copies and Dispose clears only those,
        /// never the caller's arrays. A null legacy key stays null.
        /// </summary>
        private PrimeAccountSetup(byte[] privateKey, byte[] publicKey, string publicKeyBase64, PrimeEndpointMode endpointMode, string wrappedPrivateKey, byte[] legacyKeyPlaintext)
        {
            PrivateKey = (byte[])privateKey.Clone();
            PublicKey = (byte[])publicKey.Clone();
            PublicKeyBase64 = publicKeyBase64;
            EndpointMode = endpointMode;
            WrappedPrivateKey = wrappedPrivateKey;
            LegacyKeyPlaintext = legacyKeyPlaintext == null ? null : (byte[])legacyKeyPlaintext.Clone();
        }

        // Convenient mode: a passphrase wraps the endpoint's P-256 private key.
        public static PrimeAccountSetup CreateConvenient(string endpointPassphrase)
        {
            if (endpointPassphrase == null) throw new ArgumentNullException(nameof(endpointPassphrase));
            // An empty passphrase is rejected separately from null, so a passphrase of length zero
            // never reaches the wrapping step.
            if (endpointPassphrase.Length == 0) throw new ArgumentException("Endpoint passphrase must not be empty.", nameof(endpointPassphrase));
            P256KeyPair endpoint = P256.GenerateKeyPair();
            string publicKeyB64 = Convert.ToBase64String(endpoint.PublicKey);
            string wrapped = EnvelopeKeyMaterial.WrapForConvenient(endpoint.PrivateKey, endpointPassphrase);
            return new PrimeAccountSetup(endpoint.PrivateKey, endpoint.PublicKey, publicKeyB64, PrimeEndpointMode.Convenient, wrapped, null);
        }

        // Strict mode: the private key is not wrapped and there is no legacy key.
        public static PrimeAccountSetup CreateStrict()
        {
            P256KeyPair endpoint = P256.GenerateKeyPair();
            string publicKeyB64 = Convert.ToBase64String(endpoint.PublicKey);
            // Strict leaves WrappedPrivateKey null, so the recovery entry written by ApplyTo
            // carries no wrapped key.
            return new PrimeAccountSetup(endpoint.PrivateKey, endpoint.PublicKey, publicKeyB64, PrimeEndpointMode.Strict, null, null);
        }

        public static PrimeAccountSetup RecoverConvenient(byte[] privateKey, string endpointPassphrase, byte[] legacyKeyPlaintext)
        {
            if (privateKey == null) throw new ArgumentNullException(nameof(privateKey));
            if (endpointPassphrase == null) throw new ArgumentNullException(nameof(endpointPassphrase));
            if (endpointPassphrase.Length == 0) throw new ArgumentException("Endpoint passphrase must not be empty.", nameof(endpointPassphrase));
            // The public key is derived from the supplied private key rather than taken from the
            // caller.
            byte[] publicKey = P256.DerivePublicKey(privateKey);
            string publicKeyB64 = Convert.ToBase64String(publicKey);
            string wrapped = EnvelopeKeyMaterial.WrapForConvenient(privateKey, endpointPassphrase);
            return new PrimeAccountSetup(privateKey, publicKey, publicKeyB64, PrimeEndpointMode.Convenient, wrapped, legacyKeyPlaintext);
        }

        /// <summary>
        /// Unlike RecoverConvenient, no passphrase is needed, and legacyKeyPlaintext may be null.
        /// </summary>
        public static PrimeAccountSetup RecoverStrict(byte[] privateKey, byte[] legacyKeyPlaintext)
        {
            if (privateKey == null) throw new ArgumentNullException(nameof(privateKey));
            byte[] publicKey = P256.DerivePublicKey(privateKey);
            string publicKeyB64 = Convert.ToBase64String(publicKey);
            return new PrimeAccountSetup(privateKey, publicKey, publicKeyB64, PrimeEndpointMode.Strict, null, legacyKeyPlaintext);
        }

        /// Persists the envelope onto the given account settings. Wraps the
        /// legacy-key plaintext (if any) with ProtectString.
        public void ApplyTo(IAccountSettings account)
        {
            if (account == null) throw new ArgumentNullException(nameof(account));
            string legacy = null;
            // An empty array counts as absent: with length 0, legacy stays null and
            // LegacyKeyEncrypted is written as null. Otherwise the bytes are decoded as UTF-8 text
            // before protection.
            if (LegacyKeyPlaintext != null && LegacyKeyPlaintext.Length > 0)
            {
                legacy = ProtectString.Protect(System.Text.Encoding.UTF8.GetString(LegacyKeyPlaintext));
            }
            var envelope = new PrimeKeyEnvelope
            {
                Mode = EndpointMode,
                LegacyKeyEncrypted = legacy,
                KeyRecovery = new PrimeKeyRecovery()
            };
            // Adds one entry for this endpoint key. The hash is computed from the raw public key
            // bytes, while the PublicKey field holds their Base64 text.
            envelope.KeyRecovery.Keys.Add(new PrimeKeyRecoveryEntry
            {
                AlgId = AlgId.P256EciesAesGcm,
                PublicKey = PublicKeyBase64,
                PublicKeyHash = RecoveryManifest.ComputePublicKeyHash(PublicKey),
                WrappedPrivateKey = WrappedPrivateKey
            });
            // Replaces any earlier value on the account. After Dispose, LegacyKeyPlaintext would
            // be all zero bytes of its original length, so protecting it would yield a string of
            // NUL characters instead of the key.
            account.PassPhraseEncrypted = envelope.ToProtectedString();
        }

        // Best-effort zero of the raw key bytes held by this instance.
        public void Dispose()
        {
            // PublicKey is not cleared. The properties keep returning these same arrays, now
            // zeroed.
            if (PrivateKey != null) Array.Clear(PrivateKey, 0, PrivateKey.Length);
            if (LegacyKeyPlaintext != null) Array.Clear(LegacyKeyPlaintext, 0, LegacyKeyPlaintext.Length);
        }
    }
}
