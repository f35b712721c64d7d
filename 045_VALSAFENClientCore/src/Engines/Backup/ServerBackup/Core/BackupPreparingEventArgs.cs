using System;

namespace VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core
{
    /// <summary>
    /// A server backup manager starts preparing one file (the database's temporary backup or a
    /// frozen file) of the given size.
    /// </summary>
    public class PrepareBackupEventArgs : EventArgs
    {
        public string FileName { get; set; }

        public long Size { get; set; }
    }

    /// <summary>
    /// Bytes prepared since the last progress report.
    /// </summary>
    public class BackupProgressEventArgs : EventArgs
    {
        public long Progress { get; set; }
    }

    /// <summary>
    /// A database's files are prepared: their size and the bytes processed.
    /// </summary>
    public class PrepareBackupCompletedEventArgs : EventArgs
    {
        public string FileName { get; set; }

        public long Size { get; set; }

        public long ProcessedSize { get; set; }
    }

    /// <summary>
    /// An Exchange database's files are prepared; also how many files there were.
    /// </summary>
    public class PrepareExchangeBackupCompletedEventArgs : PrepareBackupCompletedEventArgs
    {
        public long FilesCount { get; set; }
    }
}
