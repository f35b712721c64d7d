/*
 * Sends push results back as ConnectWisePushMonitoringTicketsOutputItem entries, each holding its
 * tickets and errors.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class SetConnectWisePushMonitoringTicketsOutputRequest
    {
        [DataMember]
        public List<ConnectWisePushMonitoringTicketsOutputItem> Items { get; set; }
    }
}
