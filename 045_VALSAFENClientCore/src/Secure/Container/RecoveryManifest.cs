using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json;
using VALSAFEN.Client.Core.Helpers;

namespace VALSAFEN.Client.Core.Secure.Container
{
    /// <summary>
    /// Client-side recovery manifest carried INSIDE the <see cref="PrimeEscrowEnvelope"/> blob. It is never stored in
    /// the retained-account <see cref="PrimeKeyEnvelope"/>. The manifest tracks every AlgId (wrap-scheme) and recipient
    /// public-key hash this client has used to escrow its legacy key.
    /// </summary>
    public sealed class RecoveryManifest
    {
        public const int CurrentVersion = 1;

        [JsonProperty("v")]
        public int Version { get; set; } = CurrentVersion;

        [JsonProperty("entries")]
        public List<RecoveryManifestEntry> Entries { get; set; } = new List<RecoveryManifestEntry>();

        /// <summary>Cap on retained entries, so any deliberate over-fill is bounded.</summary>
        public const int MaxEntryCount = 255;

        /// <summary>Append an entry; idempotent on (AlgId, PublicKeyHash). Throws <see cref="InvalidOperationException"/>
        /// when a new entry would exceed <see cref="MaxEntryCount"/>.</summary>
        public void AddEntry(AlgId algId, byte[] recipientPublicKey, DateTime firstSeenUtc)
        {
            if (recipientPublicKey == null) throw new ArgumentNullException(nameof(recipientPublicKey));

            var pubKeyHash = ComputePublicKeyHash(recipientPublicKey);
            // A repeat of an existing (AlgId, public-key hash) pair is ignored before the cap
            // check, so re-adding still works when the manifest is full.
            if (Entries.Any(e => e.AlgId == algId && string.Equals(e.PublicKeyHash, pubKeyHash, StringComparison.Ordinal)))
                return;

            // The manifest holds at most 255 entries; a new entry beyond that throws instead of
            // being dropped silently.
            if (Entries.Count >= MaxEntryCount)
                throw new InvalidOperationException($"RecoveryManifest is at the {MaxEntryCount}-entry limit.");

            Entries.Add(new RecoveryManifestEntry
            {
                AlgIdValue = (byte)algId,
                PublicKeyHash = pubKeyHash,
                FirstSeenUtc = DateTime.SpecifyKind(firstSeenUtc, DateTimeKind.Utc)
            });
        }

        public static string ComputePublicKeyHash(byte[] recipientPublicKey)
        {
            if (recipientPublicKey == null) throw new ArgumentNullException(nameof(recipientPublicKey));
            using (var sha = SHA256.Create())
                return HexHelper.ToHex(sha.ComputeHash(recipientPublicKey));
        }
    }

    public sealed class RecoveryManifestEntry
    {
        [JsonProperty("alg")]
        public byte AlgIdValue { get; set; }

        [JsonIgnore]
        public AlgId AlgId
        {
            get => (AlgId)AlgIdValue;
            set => AlgIdValue = (byte)value;
        }

        [JsonProperty("pubKeyHash")]
        public string PublicKeyHash { get; set; } = null!;

        [JsonProperty("firstSeen")]
        [JsonConverter(typeof(UnixSecondsConverter))]
        public DateTime FirstSeenUtc { get; set; }

        /// <summary>Writes the timestamp as whole Unix seconds, so the in-blob format stays stable.</summary>
        private sealed class UnixSecondsConverter : JsonConverter
        {
            static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            public override bool CanConvert(Type objectType) => objectType == typeof(DateTime);

            public override object ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
            {
                // A null timestamp reads back as the Unix epoch rather than failing.
                if (reader.TokenType == JsonToken.Null)
                    return Epoch;
                var n = Convert.ToInt64(reader.Value);
                return Epoch.AddSeconds(n);
            }

            public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
            {
                var d = (DateTime)value!;
                // Fractional seconds are truncated, so a value read back can be up to one second
                // earlier than the one written.
                var seconds = (long)(d.ToUniversalTime() - Epoch).TotalSeconds;
                writer.WriteValue(seconds);
            }
        }
    }
}
