/*
 * Returns one page of deleted files with a MethodResult, an IsLastPage flag, and LastIid and
 * LastDeletedDate, which have matching fields in the paged request. DelitedFiles is optional, so a
 * page can arrive without it, and its name as spelled is the wire element name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.BackupServer.RDSS;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.RDSS
{
    [DataContract(Name = "GetDeletedFilesListPagedResult", Namespace = "http://tempuri.org/")]
    public class GetDeletedFilesListPagedResult : IMethodResultKeeperStrict
    {
        [DataMember]
        public MethodResult Result { get; set; }

        [DataMember(IsRequired = true)]
        public Int64 LastIid { get; set; }

        [DataMember(IsRequired = true)]
        public DateTime LastDeletedDate { get; set; }

        [DataMember(IsRequired = true)]
        public Boolean IsLastPage { get; set; }

        [DataMember(IsRequired = false)]
        public List<DeletedFileInfo> DelitedFiles { get; set; }
    }	
}
