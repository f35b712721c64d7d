/*
 * Adds a required process id to DeleteSecureRequest, forming the base of the check and cancel
 * folder-deletion requests.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService
{
    [DataContract(Name = "ProcessRequest", Namespace = "filevault.example")]
    public class DeleteProcessRequest : DeleteSecureRequest
    {
        [DataMember(IsRequired = true)]
        public Guid ProcessGuid { get; set; }
    }
}
