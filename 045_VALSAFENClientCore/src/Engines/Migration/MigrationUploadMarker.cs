using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace VALSAFEN.Client.Core.Engines.Migration
{
    /// <summary>
    /// What became of an artifact once its upload was dealt with. Kept in a sidecar file beside
    /// the artifact it is about, as <c>name=value</c> lines.
    /// </summary>
    public class MigrationUploadMarker
    {
        /// <summary>
        /// The marker's path is the artifact's path with this appended, so "diff.bin" is marked by
        /// "diff.bin.sent".
        /// </summary>
        private const string Extension = ".sent";

        //  What became of the output. Only decisive outcomes get a marker: failures and refusals are
        //  absent from here, and that is the point - they are to be tried again.
        private const string SentOutcome = "sent";
        private const string TooLargeOutcome = "too-large";

        private MigrationUploadMarker(string outcome, long sourceLength, DateTime collectedUtc, string keyId, string sourceFingerprint)
        {
            Outcome = outcome;
            SourceLength = sourceLength;
            CollectedUtc = collectedUtc;
            KeyId = keyId;
            SourceFingerprint = sourceFingerprint;
        }

        /// <summary>The last write time of the source when the marker was written.</summary>
        public DateTime CollectedUtc { get; }

        /// <summary><see cref="SentOutcome"/> or <see cref="TooLargeOutcome"/>.</summary>
        private string Outcome { get; }

        private long SourceLength { get; }

        /// <summary>The key the source was sealed under when this marker was written.</summary>
        private string KeyId { get; }

        /// <summary>
        /// The fingerprint of the source when this was settled, when one was given.
        /// </summary>
        private string SourceFingerprint { get; }

        public static string PathFor(string sourcePath)
        {
            return sourcePath + Extension;
        }

        /// <summary>True when the file has the length and time stamp this marker was written for and
        /// was sealed under the same key.</summary>
        public bool Covers(FileInfo source, string keyId)
        {
            // Both the length and the exact last write time must match, so touching the file
            // without changing it makes it due again.
            return SourceLength == source.Length
                && CollectedUtc == source.LastWriteTimeUtc
                && string.Equals(KeyId, keyId, StringComparison.Ordinal);
        }

        /// <summary>
        /// True when this marker carries the same fingerprint and the same key. The length and time do
        /// not take part.
        /// </summary>
        public bool Covers(string sourceFingerprint, string keyId)
        {
            // A marker written without a fingerprint never covers a fingerprint check, even
            // against an empty one.
            return !string.IsNullOrEmpty(SourceFingerprint)
                && string.Equals(SourceFingerprint, sourceFingerprint, StringComparison.Ordinal)
                && string.Equals(KeyId, keyId, StringComparison.Ordinal);
        }

        public static void WriteSent(string sourcePath, FileInfo source, string keyId, string sourceFingerprint = null)
        {
            Write(sourcePath, SentOutcome, source, keyId, sourceFingerprint);
        }

        public static void WriteTooLarge(string sourcePath, FileInfo source, string keyId, string sourceFingerprint = null)
        {
            Write(sourcePath, TooLargeOutcome, source, keyId, sourceFingerprint);
        }

        public static MigrationUploadMarker TryRead(string sourcePath)
        {
            var path = PathFor(sourcePath);

            if(!File.Exists(path))
            {
                return null;
            }

            try
            {
                // Lines are split on the first '=' only, so a value may itself hold '='; lines
                // without one are skipped. A repeated name makes ToDictionary throw an
                // ArgumentException, which the IOException catch does not handle.
                var lines = File.ReadAllLines(path).Select(line => line.Split(new[] { '=' }, 2)).Where(parts => parts.Length == 2).ToDictionary(parts => parts[0].Trim(), parts => parts[1].Trim(), StringComparer.Ordinal);

                // A marker missing any required field is read as absent, which leaves the artifact
                // due for sending.
                if(!lines.TryGetValue("outcome", out var outcome) ||
                    !lines.TryGetValue("keyId", out var keyId) ||
                    !lines.TryGetValue("sourceLength", out var length) ||
                    !lines.TryGetValue("sourceWrittenUtc", out var written))
                {
                    return null;
                }

                if(!long.TryParse(length, NumberStyles.Integer, CultureInfo.InvariantCulture, out var sourceLength))
                {
                    return null;
                }

                // The time stamp is read back as UTC, so it compares equal to the LastWriteTimeUtc
                // written with the round-trip "O" format.
                if(!DateTime.TryParse(written, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var collectedUtc))
                {
                    return null;
                }

                //  Optional: absent when no fingerprint was given.
                lines.TryGetValue("sourceFingerprint", out var sourceFingerprint);

                return new MigrationUploadMarker(outcome, sourceLength, collectedUtc, keyId, sourceFingerprint);
            }
            catch(IOException)
            {
                return null;
            }
        }

        private static void Write(string sourcePath, string outcome, FileInfo source, string keyId, string sourceFingerprint)
        {
            var lines = new List<string>
            {
                $"outcome={outcome}",
                $"keyId={keyId}",
                $"sourceLength={source.Length.ToString(CultureInfo.InvariantCulture)}",
                $"sourceWrittenUtc={source.LastWriteTimeUtc.ToString("O", CultureInfo.InvariantCulture)}",
                $"stampedUtc={DateTime.UtcNow.ToString("O", CultureInfo.InvariantCulture)}"
            };

            if(!string.IsNullOrEmpty(sourceFingerprint))
            {
                lines.Add($"sourceFingerprint={sourceFingerprint}");
            }

            // The marker is written from the FileInfo handed in; if it was read before the send,
            // it holds the length and time of that moment.
            File.WriteAllLines(PathFor(sourcePath), lines);
        }
    }
}
