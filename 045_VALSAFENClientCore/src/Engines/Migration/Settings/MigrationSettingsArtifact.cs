using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace VALSAFEN.Client.Core.Engines.Migration.Settings
{
    /// <summary>
    /// Writes the settings document of a category as an artifact, unless the backup server already
    /// holds exactly that document under the key it is now sealing with.
    /// </summary>
    public static class MigrationSettingsArtifact
    {
        /// <returns>The fingerprint of the written document, or null when the server already holds it.</returns>
        public static string WriteIfChanged<TDocument>(
            MigrationArtifactPackager packager,
            string artifactPath,
            string documentName,
            TDocument document,
            MigrationKey key)
            where TDocument : class, IMigrationSettingsDocument
        {
            Guard.AgainstNull(packager, nameof(packager));
            Guard.AgainstNullOrEmpty(artifactPath, nameof(artifactPath));
            Guard.AgainstNullOrEmpty(documentName, nameof(documentName));
            Guard.AgainstNull(document, nameof(document));
            Guard.AgainstNull(key, nameof(key));

            var text = MigrationSettingsFile.Serialize(document);
            var fingerprint = Fingerprint(document);

            var delivered = MigrationUploadMarker.TryRead(artifactPath);
            // The document is only skipped when both its fingerprint and the current key identity
            // match the delivery marker, so a new key forces a new artifact.
            if (delivered != null && delivered.Covers(fingerprint, key.KeyId))
            {
                // The server already holds this document under this key.
                Discard(artifactPath);
                return null;
            }

            packager.Pack(new[] { new MigrationArtifactDocument(documentName, text) }, artifactPath, key);

            return fingerprint;
        }

        /// <summary>
        /// Two collections of the same state compare equal however nearly in time they were
        /// recorded, so the moment of recording is taken out before comparing.
        /// </summary>
        private static string Fingerprint<TDocument>(TDocument document)
            where TDocument : class, IMigrationSettingsDocument
        {
            var collectedUtc = document.CollectedUtc;

            try
            {
                // The document is changed for a moment and put back in finally, so it must not be
                // used by others while the fingerprint is taken.
                document.CollectedUtc = default(DateTime);
                return Fingerprint(MigrationSettingsFile.Serialize(document));
            }
            finally
            {
                document.CollectedUtc = collectedUtc;
            }
        }

        private static string Fingerprint(string text)
        {
            using (var sha = SHA256.Create())
            {
                var digest = sha.ComputeHash(Encoding.UTF8.GetBytes(text));

                // The SHA-256 digest as lower-case hexadecimal cut to its first 32 characters,
                // that is 128 of its 256 bits.
                return BitConverter.ToString(digest)
                    .Replace("-", string.Empty)
                    .ToLowerInvariant()
                    .Substring(0, 32);
            }
        }

        private static void Discard(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (IOException)
            {
            }
        }
    }
}
