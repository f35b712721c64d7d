/*
 * Asks for a page of deleted file ids starting from DeletedFileDetailsStartId, sized by PageSize.
 * Both members are required on the wire, and the base SecureRequest supplies the rest.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.RDSS
{
    [DataContract(Name = "GetDeletedListPagedRequest", Namespace = "http://tempuri.org/")]
    public class GetDeletedListPagedRequest : FMS.ClientBackupService.SecureRequest
    {
        [DataMember(IsRequired = true)]
        public Int64 DeletedFileDetailsStartId { get; set; }

        [DataMember(IsRequired = true)]
        public Int64 PageSize { get; set; }		
	}
}
