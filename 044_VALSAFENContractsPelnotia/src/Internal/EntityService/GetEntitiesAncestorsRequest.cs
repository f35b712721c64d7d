/*
 * Lists the usernames whose entity ids and ancestor chains are wanted.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class GetEntitiesAncestorsRequest
    {
        [DataMember]
        public List<string> Usernames { get; set; }
    }
}
