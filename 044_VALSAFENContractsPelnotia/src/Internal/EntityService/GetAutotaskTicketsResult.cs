/*
 * Returns the monitoring tickets found, as a list of AutotaskMonitoringTicket.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class GetAutotaskTicketsResult
    {
        [DataMember]
        public List<AutotaskMonitoringTicket> Tickets { get; set; }
    }
}
