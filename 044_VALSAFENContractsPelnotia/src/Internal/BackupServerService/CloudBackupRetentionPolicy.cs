/*
 * Holds a retention rule for a user's system and folder; its nullable members let a day limit,
 * version deletion or date basis stay unset, which differs from zero or false.
 */
namespace VALSAFEN.Contracts.Pelnotia.Internal.BackupServerService
{
    public class CloudBackupRetentionPolicy
    {
        public string SystemName { get; set; }

        public string UserName { get; set; }

        public string FolderPath { get; set; }

        public int? DeleteOlderThanDays { get; set; }

        public bool ForWholeHierarchy { get; set; }

        public bool? DeleteVersions { get; set; }

        public bool? IsBackupDate { get; set; }

        public string SendEmailReportsTo { get; set; }
    }
}
