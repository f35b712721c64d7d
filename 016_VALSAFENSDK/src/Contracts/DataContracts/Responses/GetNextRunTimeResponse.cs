/*
 * Response with a single DateTime, the next run time of online backup.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Responses
{
    [DataContract]
    public class GetNextRunTimeResponse
    {
        [DataMember]
        public DateTime OnlineBackupNextRunTime { get; set; }
    }
}
