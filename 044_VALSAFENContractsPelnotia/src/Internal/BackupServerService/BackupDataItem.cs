/*
 * Plain class with no data contract attributes, holding one user's backup on a system: used space,
 * last backup date and an optional metadata server id.
 */
using System;

namespace VALSAFEN.Contracts.Pelnotia.Internal.BackupServerService
{
    public class BackupDataItem
    {
        public string Username { get; set; }

        public string SystemName { get; set; }

        public long UsedSpace { get; set; }

        public DateTime LastBackupDate { get; set; }

        public int? BackupMetadataServerId { get; set; }
    }
}
