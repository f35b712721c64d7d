using System;

namespace VALSAFEN.Client.Core.DB.LocalBackup
{
    /// <summary>
    /// One row of the local backup catalog: an archive written to the backup folder for a file.
    /// </summary>
    public class LocalBackupArchive
    {
        public string ArchiveName { get; set; }

        public string FilePath { get; set; }

        public DateTime BackupDate { get; set; }

        public DateTime ModifiedDate { get; set; }

        public bool IsBaseline { get; set; }

        public string FileSha256hash { get; set; }
    }

    /// <summary>
    /// A backed-up file as the local restore lists and filters it.
    /// </summary>
    public class LocalBackupRecoveryData
    {
        public string FilePath { get; set; }

        public DateTime BackupDate { get; set; }

        public long FileSize { get; set; }
    }

    /// <summary>
    /// The single configuration record of local backup.
    /// </summary>
    public class LocalBackupConfigData
    {
    }
}
