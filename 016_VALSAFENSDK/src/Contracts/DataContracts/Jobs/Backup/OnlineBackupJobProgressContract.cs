/*
 * Extends backup progress with a count and size for files under a retention policy.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup
{
    [DataContract]
    public class OnlineBackupJobProgressContract : BackupJobProgressContract
    {
        [DataMember] public CountAndSizeContract FilesUnderRetentionPolicy { get; set; }
    }
}
