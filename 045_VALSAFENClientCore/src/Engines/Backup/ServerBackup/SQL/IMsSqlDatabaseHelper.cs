/*
 * Reads the last backup time of an SQL Server database, optionally counting full database backups
 * only.
 */
using System;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;

namespace VALSAFEN.Client.Core.Engines.Backup.ServerBackup.SQL
{
    public interface IMsSqlDatabaseHelper
    {
        DateTime GetLastBackupTime(ServerDatabase database, bool fullDatabaseBackupOnly);
    }
}
