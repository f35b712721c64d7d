/*
 * Adds a required process id to SecureRequest, parallel to what DeleteProcessRequest does on the
 * delete credential base.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService
{
    [DataContract(Name = "ProcessRequest", Namespace = "filevault.example")]
    public class ProcessRequest : SecureRequest
    {
        [DataMember(IsRequired = true)]
        public Guid ProcessGuid { get; set; }
    }
}
