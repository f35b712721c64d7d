/*
 * Serializable data contract tracking one ConnectWise ticket for a backup job. It records the
 * account, system, job and entity the ticket belongs to, the ticket's status, and the history
 * event IDs for opening, closing and notes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]    
    public class ConnectWiseMonitoringTicket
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
        public int ConnectWiseTicketId { get; set; }
        [DataMember]
        public ConnectWiseMonitoringTicketStatus ConnectWiseMonitoringTicketStatus { get; set; }

        /// <summary>
        /// Members marked IsRequired = false may be absent from a payload. Because their types are
        /// not nullable, OpenHistoryEventID and CloseHistoryEventID then keep 0 and OpenDateUtc
        /// keeps DateTime.MinValue.
        /// </summary>
        [DataMember(IsRequired = false)]
        public long OpenHistoryEventID { get; set; }

        [DataMember(IsRequired = false)]
        public DateTime OpenDateUtc { get; set; }

        [DataMember(IsRequired = false)]
        public long CloseHistoryEventID { get; set; }
        [DataMember(IsRequired = false)]
        public List<long> NoteHistoryEventIDs { get; set; }

        [DataMember(IsRequired = false)]
        public string ErrorText { get; set; }

        /// <summary>
        /// Unlike OpenDateUtc, this value is nullable, so it stays null when no value is sent.
        /// </summary>
        [DataMember(IsRequired = false)]
        public DateTime? NotesOverflowUtc { get; set; }
    }
}
