/*
 * Converts a local backup type into the central-management event backup type by trying each known
 * kind with Has in a fixed order, so the first match wins and any value that matches none is
 * logged and reported as Local.
 */
using DorbeVex.Common;
using DorbeVex.DataContracts;
using DorbeVex.ObraLio.Contracts;

using CMDataContracts = VALSAFEN.Contracts.CentralManagement.DataContracts;

namespace DorbeVex.ObraLio.Tools
{
    public static class BackupTypeExtensions
    {
        /// <summary>
        /// Check order sets precedence when Has matches more than one kind: a value for which both
        /// Diff and Backup match returns Diff, since Diff is tested first.
        /// </summary>
        public static CMDataContracts.EventBackupType ToEventBackupType(this ObraLio.Contracts.BackupType backupType)
        {
            if (backupType.Has(ObraLio.Contracts.BackupType.Initial))
            {
                return CMDataContracts.EventBackupType.Initial;
            }
            // Validation runs report as Diff events; the event type has no separate value for
            // them.
            if (backupType.Has(ObraLio.Contracts.BackupType.Diff) || backupType.Has(ObraLio.Contracts.BackupType.Validation))
            {
                return CMDataContracts.EventBackupType.Diff;
            }
            if (backupType.Has(ObraLio.Contracts.BackupType.DumpStreamDiff))
            {
                return CMDataContracts.EventBackupType.Archive;
            }
            if (backupType.Has(ObraLio.Contracts.BackupType.Backup))
            {
                return CMDataContracts.EventBackupType.Local;
            }
            if (backupType.Has(ObraLio.Contracts.BackupType.FullRestore) || backupType.Has(ObraLio.Contracts.BackupType.FullRestoreWithVerification))
            {
                return CMDataContracts.EventBackupType.Restore;
            }
            if (backupType.Has(ObraLio.Contracts.BackupType.DumpStream))
            {
                return CMDataContracts.EventBackupType.DumpStream;
            }

            // Unmatched values are logged but not thrown, so callers always receive a usable event
            // type.
            SysLog.Error("Unknown contract backup type ({0}) cannot be converted to event backup type. Defaulting to backup type.", backupType);
    
            return CMDataContracts.EventBackupType.Local;
        }
    }
}
