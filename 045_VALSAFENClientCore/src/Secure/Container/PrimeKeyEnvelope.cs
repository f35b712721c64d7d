using System;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using VALSAFEN.Client.Core.Helpers;

namespace VALSAFEN.Client.Core.Secure.Container
{
    /// <summary>
    /// Client-owned retained-account blob. It holds the public key, the wrapped private key (Convenient
    /// mode), and mode metadata. Stored as the account's MetaData so a restored/migrated client can rejoin
    /// the same UltraSafe Prime key. Carries a recovery list of keys; the first entry is the primary one.
    /// </summary>
    public sealed class PrimeKeyEnvelope
    {
        public const int CurrentVersion = 1;
        public const string ExpectedKind = "valsafen.prime.v1";

        static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            Formatting = Formatting.None,
            NullValueHandling = NullValueHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore
        };

        [JsonProperty("v")]
        public int Version { get; set; } = CurrentVersion;

        [JsonProperty("keyRecovery")]
        public PrimeKeyRecovery KeyRecovery { get; set; } = new PrimeKeyRecovery();

        /// <summary>
        /// The first key in the recovery list is the primary one; every key accessor below reads
        /// through it and returns null when the list is empty.
        /// </summary>
        [JsonIgnore]
        public PrimeKeyRecoveryEntry? PrimaryEntry => KeyRecovery?.Keys?.FirstOrDefault();

        [JsonIgnore]
        public string? PublicKey => PrimaryEntry?.PublicKey;

        [JsonIgnore]
        public string? WrappedPrivateKey => PrimaryEntry?.WrappedPrivateKey;

        /// <summary>
        /// With no primary entry, the AlgId falls back to P256EciesAesGcm rather than the enum
        /// default.
        /// </summary>
        [JsonIgnore]
        public AlgId AlgId => PrimaryEntry?.AlgId ?? AlgId.P256EciesAesGcm;

        [JsonProperty("mode")]
        public PrimeEndpointMode Mode { get; set; }

        [JsonProperty("kind")]
        public string Kind { get; set; } = ExpectedKind;

        /// <summary>
        /// Encrypted form of the link's legacy hex key. Optional; omitted from the JSON when absent. Never plaintext.
        /// </summary>
        [JsonProperty("legacy", NullValueHandling = NullValueHandling.Ignore)]
        public string? LegacyKeyEncrypted { get; set; }

        public string ToJson() => JsonConvert.SerializeObject(this, JsonSettings);

        /// <summary>Return the AES-protected form of this envelope's JSON, suitable for storage as <c>MetaData</c>.</summary>
        public string ToProtectedString() => ProtectString.Protect(ToJson());

        /// <summary>
        /// Parse a retained-account envelope. Accepts ONLY the AES-protected form (as written by <see cref="ToProtectedString"/>);
        /// plaintext JSON, a failed unprotect or an invalid payload yields <c>false</c>.
        /// </summary>
        public static bool TryParse(string? raw, out PrimeKeyEnvelope? envelope)
        {
            envelope = null;
            if (string.IsNullOrWhiteSpace(raw)) return false;

            string unwrapped;
            // Any failure to unprotect, whatever the exception type, is reported as false, so
            // plain JSON stored as MetaData is never accepted.
            try { unwrapped = ProtectString.Unprotect(raw!); }
            catch (Exception) { return false; }

            return TryParseJson(unwrapped, out envelope);
        }

        static bool TryParseJson(string? candidate, out PrimeKeyEnvelope? envelope)
        {
            envelope = null;
            if (string.IsNullOrWhiteSpace(candidate)) return false;

            // Defensive: reject anything visibly not JSON before handing off to the deserializer (the decrypted payload is expected
            // to be JSON). This is a format guard on the decrypted payload, NOT an acceptance path for raw/pretty-printed input.
            var trimmed = candidate!.TrimStart();
            // A payload that does not start with '{' after leading whitespace is rejected before
            // deserialisation.
            if (trimmed.Length == 0 || trimmed[0] != '{') return false;

            try
            {
                var parsed = JsonConvert.DeserializeObject<PrimeKeyEnvelope>(candidate!, JsonSettings);
                if (parsed == null) return false;
                if (!string.Equals(parsed.Kind, ExpectedKind, StringComparison.Ordinal)) return false;
                // Only the Convenient and Strict modes are accepted; any other numeric mode value
                // in the JSON fails the parse.
                if (parsed.Mode != PrimeEndpointMode.Convenient && parsed.Mode != PrimeEndpointMode.Strict) return false;

                var entry = parsed.PrimaryEntry;
                if (entry == null) return false;
                if (string.IsNullOrEmpty(entry.PublicKey)) return false;
                if (string.IsNullOrEmpty(entry.PublicKeyHash)) return false;
                // Only Convenient mode must carry a wrapped private key; Strict mode may omit it.
                if (parsed.Mode == PrimeEndpointMode.Convenient && string.IsNullOrEmpty(entry.WrappedPrivateKey)) return false;

                envelope = parsed;
                return true;
            }
            catch (JsonException)
            {
                return false;
            }
        }
    }

    /// <summary>Recovery list of keypairs associated with this client.</summary>
    public sealed class PrimeKeyRecovery
    {
        public const int CurrentVersion = 1;

        [JsonProperty("v")]
        public int Version { get; set; } = CurrentVersion;

        [JsonProperty("keys")]
        public List<PrimeKeyRecoveryEntry> Keys { get; set; } = new List<PrimeKeyRecoveryEntry>();
    }

    public sealed class PrimeKeyRecoveryEntry
    {
        /// <summary>
        /// The AlgId is stored as a single byte in JSON; the typed AlgId property below is a cast
        /// view over it.
        /// </summary>
        [JsonProperty("alg")]
        public byte AlgIdValue { get; set; } = (byte)AlgId.P256EciesAesGcm;

        [JsonIgnore]
        public AlgId AlgId
        {
            get => (AlgId)AlgIdValue;
            set => AlgIdValue = (byte)value;
        }

        [JsonProperty("pubKeyHash")]
        public string? PublicKeyHash { get; set; }

        [JsonProperty("pub")]
        public string? PublicKey { get; set; }

        [JsonProperty("wpriv", NullValueHandling = NullValueHandling.Ignore)]
        public string? WrappedPrivateKey { get; set; }
    }
}
