/*
 * Outcome code plus re-upload entries that hold only an id and a file name. Both members are
 * required on the wire.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.BackupServer.FMS.BackupDataService
{
    [DataContract(Name = "GetReuploadFilesResult", Namespace = "filevault.example")]
    public class GetReuploadFilesResult
    {
        [DataMember(IsRequired = true)]
        public GetReuploadFilesResultEnum Result { get; set; }

        [DataMember(IsRequired = true)]
        public List<ReuploadFileInfo> Files { get; set; }
    }
}
