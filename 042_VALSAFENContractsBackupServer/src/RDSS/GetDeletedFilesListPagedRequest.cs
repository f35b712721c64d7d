/*
 * Asks for one page of deleted files, optionally limited to one system. PageSize and LastIid are
 * required. LastIid and LastDeletedDate have the same names as the fields returned by
 * GetDeletedFilesListPagedResult.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.RDSS
{
    [DataContract(Name = "GetDeletedFilesListPagedRequest", Namespace = "http://tempuri.org/")]
    public class GetDeletedFilesListPagedRequest : FMS.ClientBackupService.SecureRequest
    {
        [DataMember]
        public string SystemName { get; set; }

        [DataMember(IsRequired = true)]
        public Int64 PageSize { get; set; }

        [DataMember(IsRequired = true)]
        public Int64 LastIid { get; set; }

        [DataMember(IsRequired = false)]
        public DateTime LastDeletedDate { get; set; }
    }
}
