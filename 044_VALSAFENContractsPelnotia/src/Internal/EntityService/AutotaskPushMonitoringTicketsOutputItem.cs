/*
 * Serializable result for one integrator and entity pair after monitoring tickets are pushed,
 * returning the tickets and any error messages as separate lists.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class AutotaskPushMonitoringTicketsOutputItem
    {
        [DataMember]
        public int IntegratorEntityId { get; set; }
        [DataMember]
        public int EntityId { get; set; }
        [DataMember]
        public List<AutotaskMonitoringTicket> Tickets { get; set; }
        [DataMember]
        public List<string> Errors { get; set; }
    }
}
