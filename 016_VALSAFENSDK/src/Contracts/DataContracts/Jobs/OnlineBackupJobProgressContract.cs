/*
 * Backup progress extended with a counter for files held under the retention policy.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs
{
    [DataContract]
    public class OnlineBackupJobProgressContract : BackupJobProgressContract
    {
        [DataMember]
        public CountAndSizeContract FilesUnderRetentionPolicy { get; set; }
    }
}
