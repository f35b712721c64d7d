/*
 * Lists the event entity ids whose OutboundApiConfig entries are wanted.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class GetOutboundApiConfigsRequest
    {
        [DataMember]
        public List<int> EventEntityIds { get; set; }
    }
}
