/*
 * Keeps the identity of the key an artifact is sealed with in a text file named after the artifact
 * with ".key" appended, so writing, reading and forgetting all go through PathFor. Every method
 * swallows IOException and UnauthorizedAccessException rather than throwing: Write then returns
 * silently, TryRead answers null and Forget answers false.
 */
using System;
using System.IO;

namespace VALSAFEN.Client.Core.Engines.Migration
{
    /// <summary>
    /// The identity of the key an artifact is sealed with, kept in a small file beside the artifact.
    /// </summary>
    public static class MigrationArtifactSeal
    {
        private const string Extension = ".key";

        /// <summary>
        /// No separator is added, so for "a.zip" the key file is "a.zip.key" in the same folder.
        /// </summary>
        public static string PathFor(string artifactPath) => artifactPath + Extension;

        public static void Write(string artifactPath, string keyId)
        {
            Guard.AgainstNullOrEmpty(artifactPath, nameof(artifactPath));
            Guard.AgainstNullOrEmpty(keyId, nameof(keyId));

            try
            {
                File.WriteAllText(PathFor(artifactPath), keyId);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
            }
        }

        /// <returns>The key identity, or null when there is none.</returns>
        public static string TryRead(string artifactPath)
        {
            Guard.AgainstNullOrEmpty(artifactPath, nameof(artifactPath));

            try
            {
                var path = PathFor(artifactPath);
                if (!File.Exists(path))
                {
                    return null;
                }

                // Surrounding whitespace, such as a trailing newline, is trimmed so the identity
                // reads back as written.
                var keyId = File.ReadAllText(path).Trim();

                // A file that is empty or holds only whitespace counts the same as no file.
                return string.IsNullOrEmpty(keyId) ? null : keyId;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return null;
            }
        }

        /// <returns>True when no key file is left.</returns>
        public static bool Forget(string artifactPath)
        {
            Guard.AgainstNullOrEmpty(artifactPath, nameof(artifactPath));

            try
            {
                var path = PathFor(artifactPath);
                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                // Checks again after deleting, so the answer says whether a file is left rather
                // than whether a delete happened; a file that was never there gives true.
                return !File.Exists(path);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
