/*
 * Serializable data contract linking an Autotask ticket, by ID and number, to the account, system,
 * backup type, job and entity it belongs to.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class AutotaskMonitoringTicket
    {
        [DataMember]
        public string AccountName { get; set; }
        [DataMember]
        public string SystemName { get; set; }
        [DataMember]
        public string BackupType { get; set; }
        [DataMember]
        public string JobName { get; set; }
        [DataMember]
        public int EntityId { get; set; }

        [DataMember]
        public int IntegratorEntityId { get; set; }
        [DataMember]
        public long AutotaskTicketId { get; set; }
        [DataMember]
        public string AutotaskTicketNumber { get; set; }
        /// <summary>
        /// Nullable, so a ticket can be carried without any linked history event.
        /// </summary>
        [DataMember]
        public long? HistoryEventId { get; set; }
        /// <summary>
        /// IsRequired = false lets a payload without a status still deserialize, leaving the enum
        /// at its default value.
        /// </summary>
        [DataMember(IsRequired = false)]
        public AutotaskMonitoringTicketStatus AutotaskMonitoringTicketStatus { get; set; }
    }
}
