/*
 * Builds the on-disk locations for migration snapshots: a shared "Migration" folder under the
 * common application data folder, one subfolder per login, and the artifact path inside it. It
 * also exposes the names of the diff and info documents. The removal methods delete a fixed list
 * of file names, together with each file's upload marker, from the shared folder or from one
 * account's folder. They return the bare names of the files actually deleted. Files that are
 * missing, locked or denied are skipped rather than thrown on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ApplicationSettings = VALSAFEN.Client.Core.Settings.ApplicationSettings;

namespace VALSAFEN.Client.Core.Engines.Migration
{
    /// <summary>
    /// Where the migration snapshot and its documents live on this machine.
    /// </summary>
    public static class MigrationDiffLocation
    {
        private const string FolderName = "Migration";
        private const string FileName = "migration-diff.csv";
        private const string InfoFileName = "migration-diff-info.csv";
        private const string ArtifactName = "snapshot.zip.p256";

        /// <summary>Files once written to the shared folder rather than to an account's own.</summary>
        private static readonly string[] SharedLeftovers =
        {
            "snapshot.zip.p256",
            "migration-settings-general.json.zip.p256",
            "migration-settings-files-and-folders.json.zip.p256",
            "migration-settings-credentials.json.zip.p256"
        };

        /// <summary>Artifacts that are no longer produced and are removed where found.</summary>
        private static readonly string[] WithdrawnArtifacts =
        {
            "migration-settings-credentials.json.zip.p256"
        };

        public static string Folder
        {
            get { return Path.Combine(ApplicationSettings.CommonApplicationDataFolder, FolderName); }
        }

        public static string FolderFor(string login)
        {
            // The guard matters because an empty login would otherwise make Path.Combine return
            // the shared folder itself, mixing one account's files with the shared ones.
            Guard.AgainstNullOrEmpty(login, "login");

            return Path.Combine(Folder, login);
        }

        public static string ArtifactPathFor(string login)
        {
            return Path.Combine(FolderFor(login), ArtifactName);
        }

        public static string DiffDocumentName
        {
            get { return FileName; }
        }

        public static string InfoDocumentName
        {
            get { return InfoFileName; }
        }

        /// <summary>
        /// This works on the top shared folder, not on any account's subfolder.
        /// </summary>
        public static IReadOnlyCollection<string> RemoveSharedLeftovers()
        {
            return RemoveSharedLeftoversIn(Folder);
        }

        public static IReadOnlyCollection<string> RemoveWithdrawnArtifactsFor(string login)
        {
            Guard.AgainstNullOrEmpty(login, "login");

            return RemoveWithdrawnArtifactsIn(FolderFor(login));
        }

        public static IReadOnlyCollection<string> RemoveWithdrawnArtifactsIn(string folder)
        {
            Guard.AgainstNullOrEmpty(folder, "folder");

            return RemoveAll(folder, WithdrawnArtifacts);
        }

        public static IReadOnlyCollection<string> RemoveSharedLeftoversIn(string folder)
        {
            Guard.AgainstNullOrEmpty(folder, "folder");

            return RemoveAll(folder, SharedLeftovers);
        }

        /// <summary>
        /// Deletes each named file in the folder, with its upload marker, and returns the names of
        /// the files that were deleted.
        /// </summary>
        private static IReadOnlyCollection<string> RemoveAll(string folder, IEnumerable<string> names)
        {
            List<string> removed = new List<string>();
            // A folder that does not exist yields an empty list rather than an error.
            if (!Directory.Exists(folder))
                return removed;

            foreach (string name in names)
            {
                Remove(Path.Combine(folder, name), removed);
                // Each marker is checked on its own, so an orphaned marker is removed even when
                // its file is already gone.
                Remove(MigrationUploadMarker.PathFor(Path.Combine(folder, name)), removed);
            }

            return removed;
        }

        private static void Remove(string path, ICollection<string> removed)
        {
            try
            {
                // Checking first keeps absent files out of the returned list.
                if (!File.Exists(path))
                    return;

                File.Delete(path);
                // Only the file name is recorded, so the caller sees, for example,
                // "snapshot.zip.p256" and its marker's name, with no folder.
                removed.Add(Path.GetFileName(path));
            }
            catch (IOException)
            {
                // Left for the next pass.
            }
            catch (UnauthorizedAccessException)
            {
                // Left for the next pass.
            }
        }
    }
}
