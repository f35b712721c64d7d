/*
 * Asks for monitoring tickets for one integrator entity, limited to the listed
 * AutotaskMonitoringDevice entries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class GetAutoTaskMonitoringTicketsRequest
    {
        [DataMember]
        public int IntegratorEntityId { get; set; }

        [DataMember]
        public List<AutotaskMonitoringDevice> Devices { get; set; }
    }
}
