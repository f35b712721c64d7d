/*
 * Names a system, a file id and a file count, all required, for fetching re-upload entries under
 * SecureRequest credentials.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService;

namespace VALSAFEN.Contracts.BackupServer.FMS.BackupDataService
{
    [DataContract(Name = "GetReuploadFilesRequest", Namespace = "filevault.example")]
    public class GetReuploadFilesRequest : SecureRequest
    {
        [DataMember(IsRequired = true)]
        public string SystemName { get; set; }

        [DataMember(IsRequired = true)]
        public Int64 FileId { get; set; }

        /// <summary>
        /// A plain int. The contract sets no bound, so zero or negative counts deserialize without
        /// error.
        /// </summary>
        [DataMember(IsRequired = true)]
        public int FilesCount { get; set; }
    }
}
