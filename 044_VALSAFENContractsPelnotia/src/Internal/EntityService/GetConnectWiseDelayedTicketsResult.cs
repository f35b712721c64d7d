/*
 * Returns a batch of delayed tickets along with entity monitoring items and integrator settings,
 * all in one response.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class GetConnectWiseDelayedTicketsResult
    {
        [DataMember]
        public List<ConnectWiseMonitoringTicket> Tickets { get; set; }

        [DataMember]
        public List<ConnectWiseEntityMonitoringItem> EntitySettings { get; set; }

        [DataMember]
        public List<ConnectWiseIntegratorSettings> ConnectWiseIntegrators { get; set; }
    }
}
