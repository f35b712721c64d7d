using System.IO;

namespace VALSAFEN.Client.Core.Engines.Migration.Settings
{
    /// <summary>
    /// Where the settings of a category are collected for its account: each category has an
    /// artifact of its own.
    /// </summary>
    public static class MigrationSettingsLocation
    {
        private const string GeneralFileName = "migration-settings-general.json";
        private const string FilesAndFoldersFileName = "migration-settings-files-and-folders.json";
        /// <summary>
        /// The general settings of login x end up as "migration-settings-general.json.zip.p256" in
        /// x's diff folder.
        /// </summary>
        private const string ArtifactExtension = ".zip.p256";

        public static string GeneralArtifactPathFor(string login) => ArtifactPath(login, GeneralFileName);
        public static string GeneralDocumentName => GeneralFileName;

        public static string FilesAndFoldersArtifactPathFor(string login) => ArtifactPath(login, FilesAndFoldersFileName);
        public static string FilesAndFoldersDocumentName => FilesAndFoldersFileName;

        /// <summary>
        /// Settings artifacts share the per-account folder of the diff artifact, so removing that
        /// folder takes them too.
        /// </summary>
        private static string ArtifactPath(string login, string documentName) =>
            Path.Combine(MigrationDiffLocation.FolderFor(login), documentName + ArtifactExtension);
    }
}
