/*
 * Returns the monitoring tickets found as ConnectWiseMonitoringTicket entries, the same type the
 * delayed ticket result uses.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class GetConnectWiseMonitoringTicketsResult
    {
        [DataMember]
        public List<ConnectWiseMonitoringTicket> Tickets { get; set; }
    }
}
