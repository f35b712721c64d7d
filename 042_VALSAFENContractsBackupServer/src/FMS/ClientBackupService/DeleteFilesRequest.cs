/*
 * Deletes files of one system by path items under DeleteSecureRequest credentials. The system name
 * and item array are required; the client address is optional.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService
{
    [DataContract(Name = "DeleteFilesRequest", Namespace = "filevault.example")]
    public class DeleteFilesRequest : DeleteSecureRequest
    {
        [DataMember(IsRequired = true)]
        public string SystemName { get; set; }

        [DataMember(IsRequired = true)]
        public DeleteFileByPathItem[] DeleteFileByPathItems { get; set; }

        [DataMember(IsRequired = false)]
        public string ClientIp { get; set; }
    }
}
