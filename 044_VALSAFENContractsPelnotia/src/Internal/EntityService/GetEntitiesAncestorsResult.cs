/*
 * Returns EntityAncestors entries, each pairing a username with its entity id and ancestor ids.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class GetEntitiesAncestorsResult
    {
        [DataMember]
        public List<EntityAncestors> EntitiesAncestors { get; set; }
    }
}
