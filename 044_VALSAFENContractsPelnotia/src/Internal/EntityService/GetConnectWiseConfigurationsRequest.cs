/*
 * Lists the entity ids whose integrator and monitoring configuration is wanted.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class GetConnectWiseConfigurationsRequest
    {
        [DataMember]
        public List<int> EntityIds { get; set; }
    }
}
