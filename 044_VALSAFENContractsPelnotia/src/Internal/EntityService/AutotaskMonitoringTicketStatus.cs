/*
 * Ignored is 2 here but 4 in the other monitoring ticket status enum, so map between them by name.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public enum AutotaskMonitoringTicketStatus
    {
        [EnumMember]
        Opened,
        [EnumMember]
        Closed,
        [EnumMember]
        Ignored
    }
}
