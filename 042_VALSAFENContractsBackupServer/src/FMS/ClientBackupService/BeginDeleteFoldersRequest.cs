/*
 * Starts deleting folder paths of one system under DeleteSecureRequest credentials. Its reply,
 * BeginDeleteFoldersResult, carries a ProcessGuid of the kind the check and cancel requests take.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService
{
    [DataContract(Name = "BeginDeleteFoldersRequest", Namespace = "filevault.example")]
    public class BeginDeleteFoldersRequest : DeleteSecureRequest
    {
        [DataMember(IsRequired = true)]
        public string[] FolderPaths { get; set; }

        [DataMember(IsRequired = true)]
        public string SystemName { get; set; }

        /// <summary>
        /// Optional, and may be left null.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string ClientIp { get; set; }
        
    }
}
