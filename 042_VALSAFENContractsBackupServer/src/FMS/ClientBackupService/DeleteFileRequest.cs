/*
 * Deletes one file by its details id under DeleteSecureRequest credentials, with an optional
 * client address.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService
{
    [DataContract(Name = "DeleteFileRequest", Namespace = "filevault.example")]
    public class DeleteFileRequest : DeleteSecureRequest
    {
        [DataMember(IsRequired = true)]
        public Int64 FileDetailsID { get; set; }

        [DataMember(IsRequired = false)]
        public string ClientIp { get; set; }
    }
}
