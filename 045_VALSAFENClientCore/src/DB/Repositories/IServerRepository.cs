/*
 * An internal store of server-backup state keyed by database id and account id. Full and
 * incremental backup dates are saved separately, and the pending backup folder can be saved and
 * later read back.
 */
using System;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;

namespace VALSAFEN.Client.Core.DB.Repositories
{
    internal interface IServerRepository
    {
        void SaveServerDatabaseState(ServerDatabase database, long accountId);

        void SaveLastFullBackupDate(string databaseId, long accountId, DateTime date);

        void SaveLastIncrementalBackupDate(string databaseId, long accountId, DateTime date);

        void SavePendingBackupFolder(string databaseId, long accountId, string pendingBackupFolder);

        string LoadPendingBackupFolder(string databaseId, long accountId);
    }
}
