using System;
using System.Collections.Generic;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Migration.Settings
{
	/// <summary>
	/// The "Files and Folders" settings document: the backup policy, the file and folder
	/// selection and the scanner settings.
	/// </summary>
    public class MigrationFilesAndFoldersSettings : IMigrationSettingsDocument
    {
        /// <summary>
        /// Bump when the shape of this document changes; new instances start at this value.
        /// </summary>
        public const int CurrentFormatVersion = 1;

        public int FormatVersion { get; set; } = CurrentFormatVersion;

        public DateTime CollectedUtc { get; set; }

        public string SystemName { get; set; }

        public string ProductVersion { get; set; }

        public string Login { get; set; }

        /// <summary>
        /// The server backup policy.
        /// </summary>
        public MigrationPolicyPresence Policy { get; set; }

        /// <summary>
        /// The selected files and folders with their backup options.
        /// </summary>
        public List<MigrationBackupsetEntry> Selection { get; set; }

        /// <summary>
        /// The scanner settings.
        /// </summary>
        public MigrationScannerSettings Scanner { get; set; }
    }

    public class MigrationBackupsetEntry
    {
        public string Path { get; set; }

        /// <summary>
        /// The per-item backup options, stored in the domain's own BackupOption type.
        /// </summary>
        public BackupOption Options { get; set; }

        /// <summary>
        /// True when the path is an exclusion from the selection rather than an included item.
        /// </summary>
        public bool IsExcluded { get; set; }
    }

    public class MigrationScannerSettings
    {
        public bool ScanAllVolumes { get; set; }

        public bool DoNotScan { get; set; }

        public List<string> FoldersToScan { get; set; }

        public string ExcludeFileTypes { get; set; }

        public string CustomFileTypes { get; set; }

        public List<MigrationScannerFilter> Filters { get; set; }

        public List<MigrationScannerExclusion> ExcludedItems { get; set; }
    }

    /// <summary>
    /// One scan filter - a name and a size window.
    /// </summary>
    public class MigrationScannerFilter
    {
        public string Name { get; set; }

        public bool Enabled { get; set; }

        /// <summary>
        /// The size is read with MinSizeUnit; the number alone has no unit.
        /// </summary>
        public long MinSize { get; set; }

        public string MinSizeUnit { get; set; }

        /// <summary>
        /// The size is read with MaxSizeUnit.
        /// </summary>
        public long MaxSize { get; set; }

        public string MaxSizeUnit { get; set; }
    }

    /// <summary>
    /// One file or folder excluded from scanning.
    /// </summary>
    public class MigrationScannerExclusion
    {
        public string Path { get; set; }

        public bool IsFolder { get; set; }
    }
}
