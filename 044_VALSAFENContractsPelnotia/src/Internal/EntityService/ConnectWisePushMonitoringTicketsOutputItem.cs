/*
 * Reports the outcome of pushing monitoring tickets for one entity under one integrator entity:
 * the tickets involved and a list of error messages.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class ConnectWisePushMonitoringTicketsOutputItem
    {
        [DataMember]
        public int IntegratorEntityId { get; set; }

        [DataMember]
        public int EntityId { get; set; }

        [DataMember]
        public List<ConnectWiseMonitoringTicket> Tickets { get; set; }

        [DataMember]
        public List<string> Errors { get; set; }
    }
}
