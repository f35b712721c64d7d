using System;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace VALSAFEN.Client.Core.Secure.Container
{
    /// <summary>
    /// Escrow envelope owned entirely by the client. Storage treats the sealed envelope as an opaque payload.
    /// <para>
    /// This envelope serialises the two items recovery must carry: the escrowed legacy key (hex) and the recovery
    /// manifest. The manifest rides inside the sealed blob, whose header fixes the unwrapping AlgId. The escrowed-key
    /// field may be absent; the manifest is always present.
    /// </para>
    /// <para>
    /// The envelope is sealed, unsealed and validated entirely within this client.
    /// </para>
    /// </summary>
    public sealed class PrimeEscrowEnvelope
    {
        public const int CurrentVersion = 1;
        public const string ExpectedKind = "valsafen.escrow.v1";

        /// <summary>
        /// Null members are left out of the JSON and unknown members are skipped on read, so a
        /// newer envelope with extra fields still unseals here.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            Formatting = Formatting.None,
            NullValueHandling = NullValueHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore
        };

        [JsonProperty("v")]
        public int Version { get; set; } = CurrentVersion;

        [JsonProperty("kind")]
        public string Kind { get; set; } = ExpectedKind;

        /// <summary>
        /// The escrowed legacy key as hex, or <c>null</c> when no key is escrowed. Never plaintext outside this sealed blob.
        /// </summary>
        [JsonProperty("legacyKey", NullValueHandling = NullValueHandling.Ignore)]
        public string? LegacyKey { get; set; }

        /// <summary>The AlgId history. Always present; serialised inside the sealed blob.</summary>
        [JsonProperty("manifest")]
        public RecoveryManifest Manifest { get; set; } = new RecoveryManifest();

        /// <summary>
        /// Seal the envelope's JSON for the recipient's public key under <paramref name="algId"/> and return the
        /// wrapped blob as base64.
        /// </summary>
        public string Seal(AlgId algId, byte[] recipientPublicKey)
        {
            if (recipientPublicKey == null) throw new ArgumentNullException(nameof(recipientPublicKey));

            // The JSON is serialised first so the sealed bytes are exactly what TryUnseal will
            // parse back.
            var json = ToJson();
            var plaintext = Encoding.UTF8.GetBytes(json);
            try
            {
                var blob = PrimeLegacyKeyEscrow.Wrap(algId, recipientPublicKey, plaintext);
                return Convert.ToBase64String(blob);
            }
            finally
            {
                // The UTF-8 copy of the JSON holds the legacy key in the clear; it is zeroed even
                // when Wrap throws.
                Array.Clear(plaintext, 0, plaintext.Length);
            }
        }

        /// <summary>Convenience overload defaulting to <see cref="AlgId.P256EciesAesGcm"/>.</summary>
        public string Seal(byte[] recipientPublicKey) => Seal(AlgId.P256EciesAesGcm, recipientPublicKey);

        /// <summary>
        /// Unseal a sealed envelope. Returns <c>true</c> only when the sealed blob is well-formed, AEAD recovers cleanly under
        /// <paramref name="recipientPrivateKey"/> and the inner JSON parses to an envelope of the expected kind. Every
        /// failure — bad base64, bad wrap header, wrong key, authentication failure, malformed inner JSON — returns
        /// <c>false</c>, so a wrong recovery key is recognised as such.
        /// </summary>
        public static bool TryUnseal(string sealedBase64, byte[] recipientPrivateKey, out PrimeEscrowEnvelope? envelope)
        {
            envelope = null;
            if (recipientPrivateKey == null) throw new ArgumentNullException(nameof(recipientPrivateKey));
            // An empty or null sealed string is treated as "not unsealable" rather than as an
            // argument error.
            if (string.IsNullOrEmpty(sealedBase64)) return false;

            byte[] blob;
            try { blob = Convert.FromBase64String(sealedBase64); }
            catch (FormatException) { return false; }

            byte[] plaintext;
            try
            {
                // Unwrap reports every header, length and authentication failure as
                // CryptographicException, so catching that type turns a wrong key into false.
                plaintext = PrimeLegacyKeyEscrow.Unwrap(recipientPrivateKey, blob, out _);
            }
            catch (CryptographicException)
            {
                return false;
            }

            try
            {
                var parsed = JsonConvert.DeserializeObject<PrimeEscrowEnvelope>(Encoding.UTF8.GetString(plaintext), JsonSettings);
                if (parsed == null) return false;
                // A blob that decrypts but carries another kind is rejected, so a different
                // payload sealed to the same key is not taken as an escrow envelope.
                if (!string.Equals(parsed.Kind, ExpectedKind, StringComparison.Ordinal)) return false;
                // An inner JSON without a manifest still yields a non-null Manifest, keeping the
                // "always present" rule for callers.
                parsed.Manifest ??= new RecoveryManifest();

                envelope = parsed;
                return true;
            }
            catch (JsonException)
            {
                return false;
            }
            finally
            {
                // The decrypted bytes are cleared on every path, including a JSON failure or a
                // wrong kind.
                Array.Clear(plaintext, 0, plaintext.Length);
            }
        }

        public string ToJson() => JsonConvert.SerializeObject(this, JsonSettings);
    }
}
