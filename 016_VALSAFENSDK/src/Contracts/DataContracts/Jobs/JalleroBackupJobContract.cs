using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs
{
    /// <summary>
    /// Backup job variant that adds a ForceFullBackup flag to the common backup job fields.
    /// </summary>
    public class JalleroBackupJobContract : BackupJobContract
    {
        [DataMember]
        public bool ForceFullBackup { get; set; }
    }
}
