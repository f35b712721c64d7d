/*
 * Translates the client's backup-type flags into an event type and a server-side backup type. Both
 * methods test flags in a fixed order and the first match wins, so a value carrying several flags
 * maps by the earliest check.
 */
using System;
using VALSAFEN.Contracts.CentralManagement.DataContracts;
using DorbeVex.ObraLio.Contracts;
using RdssBackupType = VALSAFEN.Contracts.BackupServer.RDSS.BackupType;

namespace VALSAFEN.Client.Core.Tools
{
    public static class BackupTypeExtensions
    {
        /// <summary>
        /// Example: a value with both MsSql and Exchange returns Database, because the database
        /// check comes first. Anything unmatched is logged and reported as Backup, the same result
        /// as SystemState.
        /// </summary>
        public static EventBackupType ToEventBackupType(this BackupType backupType)
        {
            if (backupType.HasAll(BackupType.VmWareWin))
                return EventBackupType.Vmware;

            if (backupType.HasAny(BackupType.MsSql | BackupType.OpenMsSql))
                return EventBackupType.Database;

            if (backupType.HasAll(BackupType.Exchange))
                return EventBackupType.Exchange;

            if (backupType.HasAll(BackupType.SystemState))
                return EventBackupType.Backup;

            else if (backupType.HasAny(BackupType.Outlook | BackupType.OutlookPowershell))
                return EventBackupType.Outlook;

            else if (backupType.HasAll(BackupType.HyperV))
                return EventBackupType.ApplianceHyperVBackup;

            else if (backupType.HasAll(BackupType.LotusNotes))
                return EventBackupType.LotusNotes;

            SysLog.Error("Unsupported backup type {0}", backupType);
            return EventBackupType.Backup;
        }

        public static RdssBackupType ToRDSSBackupType(this BackupType backupType)
        {
            // LotusNotes is checked first, so it wins over any other flag set alongside it;
            // OpenMsSql and MsSql both yield MsSql.
            if (backupType.HasFlag(BackupType.LotusNotes))
                return RdssBackupType.LotusNotes;

            if (backupType.HasFlag(BackupType.OpenMsSql))
                return RdssBackupType.MsSql;

            if (backupType.HasFlag(BackupType.MsSql))
                return RdssBackupType.MsSql;

            if (backupType.HasFlag(BackupType.Exchange))
                return RdssBackupType.Exchange;

            if (backupType.HasFlag(BackupType.Outlook))
                return RdssBackupType.Outlook;

            if (backupType.HasFlag(BackupType.SystemState))
                return RdssBackupType.SystemState;

            // An image-stream backup goes to the server as an advanced-folders backup.
            if (backupType.HasFlag(BackupType.ImageStream))
                return RdssBackupType.AdvancedFoldersBackup;

            // An online file backup (Online) and a backup policy's folders are a Backup to the server.
            if (backupType.HasAny(BackupType.Backup | BackupType.Online | BackupType.BackupPolicy))
                return RdssBackupType.Backup;

            // There is no fallback here: a value that matches none of the flags throws instead of
            // defaulting.
            throw new ArgumentException("can't detect RDSSBackupType");
        }
    }
}
