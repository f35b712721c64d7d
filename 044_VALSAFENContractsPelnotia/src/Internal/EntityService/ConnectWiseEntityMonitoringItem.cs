/*
 * Serializable data contract that links one entity to a ConnectWise managed ID for monitoring. It
 * also carries backup and event type filters, agreement and board matching conditions, a closed
 * status name and a ticket summary format.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class ConnectWiseEntityMonitoringItem
    {
        [DataMember]
        public int IntegratorEntityId { get; set; }
        [DataMember]
        public int EntityId { get; set; }
        [DataMember]
        public string ConnectWiseManagedId { get; set; }
        [DataMember]
        public string ClientName { get; set; }
        [DataMember]
        public List<string> BackupTypesFilter { get; set; }
        [DataMember]
        public List<string>EventTypesFilter { get; set; }
        [DataMember]
        public string AgreementMatchingCondition { get; set; }
        [DataMember]
        public string BoardMatchingCondition { get; set; }
        [DataMember]
        public string ClosedStatusName { get; set; }
        [DataMember]
        public string MonitoringTicketSummaryFormat { get; set; }
        /// <summary>
        /// Nullable like PushSuccessfulBackups below, so an absent value stays null instead of
        /// becoming 0 or false when deserialized.
        /// </summary>
        [DataMember]
        public int? DelayTicketForDays { get; set; }
        [DataMember]
        public bool? PushSuccessfulBackups { get; set; }
    }
}
