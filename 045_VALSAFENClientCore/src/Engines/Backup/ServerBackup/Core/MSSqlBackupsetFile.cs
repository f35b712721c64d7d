using VALSAFEN.Client.Core.Engines.Domain;
using System;

namespace VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core
{
    /// <summary>
    /// The backup file an SQL Server database was written to in a local temp folder: it is read
    /// from there and protected under its path in the account's cloud folder.
    /// </summary>
    public class MSSqlBackupsetFile : BackupsetFile
    {
        private readonly string _protectPath;

        public MSSqlBackupsetFile(string localPath, string protectPath)
            : base(localPath)
        {
            _protectPath = Guard.AgainstNullOrEmpty(protectPath, nameof(protectPath));
        }

        public override string ProtectPath()
        {
            return _protectPath;
        }
    }
}
