/*
 * Asks for one user's cleanup queue, authenticated by a SoapCredentials pair that is separate from
 * the UserName it names.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService
{
    [DataContract(Name = "GetCleanupQueueRequest", Namespace = "filevault.example")]
    public class GetCleanupQueueRequest : ISoapCredentials
    {
        [DataMember(IsRequired = true)]
        public SoapCredentials SoapCredentials { get; set; }

        [DataMember(IsRequired = true)]
        public string UserName { get; set; }
    }
}
