/*
 * Recovery event record for an account and system, holding the entity id, a client timestamp with
 * offset, the recovery id and duration, the client version and a summary.
 */
using System.Runtime.Serialization;
using System;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
    [DataContract]
    public class HistoryRecoveryEvent
    {
        [DataMember]
        public string AccountName { get; set; }
        [DataMember]
        public string SystemName { get; set; }
        [DataMember]
        public int EntityId { get; set; }
        [DataMember]
        public DateTimeOffset ClientDate { get; set; }
        /// <summary>
        /// The event type is plain text here, while IncomingRecoveryEvent carries it as an
        /// IncomingRecoveryEventType enum.
        /// </summary>
        [DataMember]
        public string HistoryRecoveryEventType { get; set; }
        [DataMember]
        public string RecoveryId { get; set; }
        [DataMember]
        public long RecoveryDuration { get; set; }
        [DataMember]
        public string ClientVersion { get; set; }
        [DataMember]
        public string Summary { get; set; }
    }
}
