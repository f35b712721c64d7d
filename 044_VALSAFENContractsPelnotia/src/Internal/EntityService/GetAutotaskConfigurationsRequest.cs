/*
 * Lists the entity ids whose integrator settings and monitoring items are wanted.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class GetAutotaskConfigurationsRequest
    {
        [DataMember]
        public List<int> EntityIds { get; set; }
    }
}
