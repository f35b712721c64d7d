/*
 * Sends push results back as a list of AutotaskPushMonitoringTicketsOutputItem entries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class SetAutotaskPushMonitoringTicketsOutputRequest
    {
        [DataMember]
        public List<AutotaskPushMonitoringTicketsOutputItem> Items { get; set; }
    }
}
