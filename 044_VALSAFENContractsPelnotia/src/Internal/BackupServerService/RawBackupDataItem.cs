/*
 * Lighter form of BackupDataItem: username, raw used space and an optional metadata server id
 * only.
 */
namespace VALSAFEN.Contracts.Pelnotia.Internal.BackupServerService
{
    public class RawBackupDataItem
    {
        public string Username { get; set; }

        public long RawUsedSpace { get; set; }

        public int? BackupMetadataServerId { get; set; }
    }
}
