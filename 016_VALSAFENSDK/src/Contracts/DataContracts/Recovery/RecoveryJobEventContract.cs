/*
 * One timestamped, typed message from a recovery job, matching BackupJobEventContract member for
 * member.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;

namespace VALSAFEN.SDK.Contracts.DataContracts.Recovery
{
    [DataContract]
    public class RecoveryJobEventContract
    {
        [DataMember]
        public DateTime EventTime { get; set; }

        [DataMember]
        public MessageTypeContract MessageType { get; set; }

        [DataMember]
        public string Message { get; set; }
    }
}
