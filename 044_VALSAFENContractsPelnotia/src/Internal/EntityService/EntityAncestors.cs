/*
 * Pairs an entity id and its username with the list of its ancestor entity ids, the entry type of
 * GetEntitiesAncestorsResult.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class EntityAncestors
    {
        [DataMember]
        public int EntityId { get; set; }

        [DataMember]
        public string Username { get; set; }

        [DataMember]
        public List<int> Ancestors { get; set; }
    }
}
