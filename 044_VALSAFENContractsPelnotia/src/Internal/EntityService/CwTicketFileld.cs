/*
 * Maps a backup type and an event type to ticket fields: priority, ticket type, item, sub type and
 * service board. Each of these is kept as a string, including the members named as ids.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class CwTicketFileld
    {
        [DataMember]
        public string BackupType { get; set; }

        [DataMember]
        public string EventType { get; set; }

        [DataMember]
        public string PriorityId { get; set; }

        [DataMember]
        public string TicketTypeId { get; set; }

        [DataMember]
        public string ItemId { get; set; }

        [DataMember]
        public string SubTypeId { get; set; }

        [DataMember]
        public string ServiceBoard { get; set; }
    }
}
