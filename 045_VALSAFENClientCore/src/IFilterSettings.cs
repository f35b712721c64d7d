/*
 * Settings for file selection: include and exclude name filters for files and folders, age and
 * size limits, and working folder locations. Each limit has its own Enabled flag next to its
 * value.
 */
namespace VALSAFEN.Client.Core
{
    public interface IFilterSettings
    {
        /// <summary>
        /// Set to true if Exchange backup enabled
        /// </summary>
        bool BackupOstFiles { get; set; }

        bool ExcludeFilterEnabled { get; set; }
        string ExcludeFilesFilter { get; set; }
        string ExcludeFoldersFilter { get; set; }

        /// <summary>
        /// As the names say, the age limit is in ticks and the size limits are in megabytes and
        /// kilobytes.
        /// </summary>
        bool ExcludeFilesOlderThanDateTicksEnabled { get; set; }
        long ExcludeFilesOlderThanDateTicks { get; set; }

        bool ExcludeFilesLargerThanMbEnabled { get; set; }
        long ExcludeFilesLargerThanMb { get; set; }

        bool ExcludeFilesSmallerThanKbEnabled { get; set; }
        long ExcludeFilesSmallerThanKb { get; set; }

        string FolderLocalBackup { get; set; }
        string FolderRecovery { get; set; }
        string FolderTemp { get; set; }
        string FolderCache { get; set; }

        bool IncludeFilterEnabled { get; set; }
        string IncludeFilesFilter { get; set; }
        string IncludeFoldersFilter { get; set; }
    }
}
