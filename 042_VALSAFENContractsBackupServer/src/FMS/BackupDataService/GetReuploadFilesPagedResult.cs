/*
 * One page of re-upload entries, each with system, status and dates, plus an outcome code and a
 * total-record figure.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.BackupServer.FMS.BackupDataService
{
    [DataContract(Name = "GetReuploadFilesPagedResult", Namespace = "filevault.example")]
    public class GetReuploadFilesPagedResult
    {
        [DataMember(IsRequired = true)]
        public GetReuploadFilesResultEnum Result { get; set; }

        public int TotalRecords { get; set; }

        [DataMember(IsRequired = true)]
        public List<ReuploadFileInfoEx> Files { get; set; }
    }
}
