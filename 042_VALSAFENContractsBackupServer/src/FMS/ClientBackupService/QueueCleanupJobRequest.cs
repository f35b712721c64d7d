/*
 * Asks for cleanup jobs to be queued, described by CleanupJobsCreateParameters and authenticated
 * by SoapCredentials; both members are required.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService
{
    [DataContract(Name = "QueueCleanupJobRequest", Namespace = "filevault.example")]
    public class QueueCleanupJobRequest : ISoapCredentials
    {
        [DataMember(IsRequired = true)]
        public SoapCredentials SoapCredentials { get; set; }

        [DataMember(IsRequired = true)]
        public CleanupJobsCreateParameters JobsToCreate { get; set; }
    }
}
