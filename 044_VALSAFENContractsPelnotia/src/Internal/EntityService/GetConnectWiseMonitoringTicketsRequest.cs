/*
 * Asks for monitoring tickets for one integrator entity, limited to the listed devices; it has the
 * same shape as GetAutoTaskMonitoringTicketsRequest.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class GetConnectWiseMonitoringTicketsRequest
    {
        [DataMember]
        public int IntegratorEntityId { get; set; }

        [DataMember]
        public List<ConnectWiseMonitoringDevice> Devices { get; set; }
    }
}
