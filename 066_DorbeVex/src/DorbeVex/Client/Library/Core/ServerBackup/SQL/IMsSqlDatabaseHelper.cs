/*
 * Returns a database's last backup time, optionally counting only full database backups.
 */
namespace DorbeVex.Client.Library.Core.ServerBackup.SQL
{
    using System;

    using DorbeVex.Client.Library.Core.ServerBackup.Core;
    using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;

    public interface IMsSqlDatabaseHelper
    {
        DateTime GetLastBackupTime( ServerDatabase database, bool fullDatabaseBackupOnly );
    }
}
