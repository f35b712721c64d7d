/*
 * One timestamped message from a backup job, with its message type; RecoveryJobEventContract has
 * the same three members for recovery jobs.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs
{
    [DataContract]
    public class BackupJobEventContract
    {
        [DataMember]
        public DateTime EventTime { get; set; }

        [DataMember]
        public MessageTypeContract MessageType { get; set; }

        [DataMember]
        public string Message { get; set; }
    }
}
