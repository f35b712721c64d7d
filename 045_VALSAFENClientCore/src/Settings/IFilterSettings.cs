/*
 * Backup filter settings: include and exclude patterns for files and folders, each set behind its
 * own enabled flag, plus age and size limits, an OST file switch, and the folders for local
 * backup, recovery, temp and cache.
 */
namespace VALSAFEN.Client.Core.Settings
{
    public interface IFilterSettings
    {
	    bool BackupOstFiles { get; set; }

	    bool ExcludeFilterEnabled { get; set; }

	    string ExcludeFilesFilter { get; set; }
	    
	    string ExcludeFoldersFilter { get; set; }

	    bool ExcludeFilesOlderThanDateTicksEnabled { get; set; }

        /// <summary>
        /// Stored as DateTime ticks, units of 100 nanoseconds; the larger-than limit is in MB and
        /// the smaller-than limit in KB.
        /// </summary>
        long ExcludeFilesOlderThanDateTicks { get; set; }

        bool ExcludeFilesLargerThanMbEnabled { get; set; }

        long ExcludeFilesLargerThanMb { get; set; }

        bool ExcludeFilesSmallerThanKbEnabled { get; set; }

        long ExcludeFilesSmallerThanKb { get; set; }

	    string FolderLocalBackup
	    { get; set; }

	    string FolderRecovery { get; set; }

	    string FolderTemp { get; set; }

	    string FolderCache { get; set; }

	    bool IncludeFilterEnabled { get; set; }

        string IncludeFilesFilter { get; set; }

        string IncludeFoldersFilter { get; set; }
    }
}
