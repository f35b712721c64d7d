/*
 * Mutable settings bag read by OnlineBackupFilter. Each Enabled flag decides whether its paired
 * value is read at all; filter strings are semicolon-separated wildcard lists, size limits are in
 * KB or MB as named, and the date limit is a DateTime tick count.
 */
using VALSAFEN.Client.Core.Settings;

namespace VALSAFEN.Client.Core.Engines.Backup.BackupsetFilter
{
    public class FilterSettings : IFilterSettings
    {
        public bool BackupOstFiles { get; set; }

        public bool ExcludeFilterEnabled { get; set; }
        public string ExcludeFilesFilter { get; set; }
        public string ExcludeFoldersFilter { get; set; }

        public bool ExcludeFilesOlderThanDateTicksEnabled { get; set; }
        public long ExcludeFilesOlderThanDateTicks { get; set; }

        public bool ExcludeFilesLargerThanMbEnabled { get; set; }
        public long ExcludeFilesLargerThanMb { get; set; }

        public bool ExcludeFilesSmallerThanKbEnabled { get; set; }
        public long ExcludeFilesSmallerThanKb { get; set; }

        public string FolderLocalBackup { get; set; }
        public string FolderRecovery { get; set; }
        public string FolderTemp { get; set; }
        public string FolderCache { get; set; }

        /// <summary>
        /// When true, OnlineBackupFilter uses the include strings and ignores the exclude strings.
        /// </summary>
        public bool IncludeFilterEnabled { get; set; }
        public string IncludeFilesFilter { get; set; }
        public string IncludeFoldersFilter { get; set; }
    }
}
