/*
 * Used space and last backup date for one system of an account.
 */
using System;

namespace VALSAFEN.Contracts.BackupServer.FMS.BackupDataService.Contracts
{
    [Serializable]
    public class AccountUsedSpaceBySystemItem
    {
        public string SystemName { get; set; }
        public Int64 UsedSpace { get; set; }
        public DateTime LastBackupDate { get; set; }

        /// <summary>
        /// Formats with the current culture, e.g. "SystemName=PC1, UsedSpace=2048, LastBackupDate="
        /// followed by the culture's date text.
        /// </summary>
        public override string ToString()
        {
            return String.Format("SystemName={0}, UsedSpace={1}, LastBackupDate={2}",
                SystemName, UsedSpace, LastBackupDate);
        }
    }
}
