using System;
using VALSAFEN.Client.Core.Engines.Backup.ShadowCopy;

namespace VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Exchange
{
    /// <summary>
    /// A copy of an Exchange database or log file, taken from the writer's snapshot into the temp
    /// backup folder: it is read from there and protected under its path in the account's cloud
    /// folder ({server}\{time}_FULL|_LOGS\{file}).
    /// </summary>
    public class ExchangeBackupsetFile : BackupsetFile
    {
        private readonly string _logicalPath;

        public ExchangeBackupsetFile(string localPath, string logicalPath, IVssBackup vss)
            : base(localPath)
        {
            _logicalPath = Guard.AgainstNullOrEmpty(logicalPath, nameof(logicalPath));
        }

        public override string ProtectPath()
        {
            return _logicalPath;
        }
    }
}
