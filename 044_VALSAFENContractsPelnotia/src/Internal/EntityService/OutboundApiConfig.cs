/*
 * Pairs a monitoring entity and an event entity, by id and name, with an outbound API URL kept as
 * a plain string.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class OutboundApiConfig
    {
        [DataMember]
        public int MonitorEntityID { get; set; }

        [DataMember]
        public int EventEntityID { get; set; }

        [DataMember]
        public string MonitorEntityName { get; set; }

        [DataMember]
        public string EventEntityName { get; set; }

        [DataMember]
        public string OutboundApiUrl { get; set; }
    }
}
