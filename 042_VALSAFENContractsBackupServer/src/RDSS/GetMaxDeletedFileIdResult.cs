/*
 * Reports the highest deleted file id and the last deleted date, with a MethodResult and server
 * error text. LastDeletedDate is non-nullable, so it reads DateTime.MinValue when not sent.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.RDSS
{
    [DataContract(Name = "GetMaxDeletedFileIdResult", Namespace = "http://tempuri.org/")]
    public class GetMaxDeletedFileIdResult : IMethodResultKeeperStrict
	{
        [DataMember]
        public MethodResult Result { get; set; }
            
        [DataMember]
        public Int64 MaxDeletedFileId { get; set; }

        [DataMember]
        public DateTime LastDeletedDate { get; set; }
                
        [DataMember] 
        public string ServerErrorInfo { get; set; }
	}	
}
