/*
 * Recovery event input carrying an IncomingRecoveryEventType, a client timestamp with offset, the
 * recovery id and duration, and optional version, summary and progress.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
    [DataContract]
    public class IncomingRecoveryEvent
    {
        [DataMember]
        public string AccountName { get; set; }
        [DataMember]
        public string SystemName { get; set; }
        [DataMember]
        public IncomingRecoveryEventType IncomingRecoveryEventType { get; set; }
        [DataMember]
        public DateTimeOffset ClientDate { get; set; }
        [DataMember]
        public string RecoveryId { get; set; }
        [DataMember]
        public long RecoveryDuration { get; set; }
        [DataMember(IsRequired = false)]
        public string ClientVersion { get; set; }
        [DataMember(IsRequired = false)]
        public string Summary { get; set; }
        /// <summary>
        /// Progress is a non-nullable int, so a message without it deserializes to 0, which looks
        /// the same as a reported 0.
        /// </summary>
        [DataMember(IsRequired = false)]
        public int Progress { get; set; }
    }
}
