/*
 * Online backup job request that adds an IgnorePolicy flag to the common backup fields.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs
{
    [DataContract]
    public class OnlineBackupJobContract : BackupJobContract
    {
        [DataMember]
        public bool IgnorePolicy { get; set; }
    }
}
