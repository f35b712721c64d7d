/*
 * Returns deleted file ids as strings, the highest deleted file details id, a MethodResult and
 * free-text server error information. None of the members is marked required, so any of them can
 * be missing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.RDSS
{
    [DataContract(Name = "GetDeletedListPagedResult", Namespace = "http://tempuri.org/")]
    public class GetDeletedListPagedResult : IMethodResultKeeperStrict
	{
        [DataMember]
        public MethodResult Result { get; set; }
				
        [DataMember]
        public List<string> DeletedFilesIds { get; set; }
		
        [DataMember]
        public Int64 MaxDeletedFileDetailsId { get; set; }

        [DataMember] 
        public string ServerErrorInfo { get; set; }
	}	
}
