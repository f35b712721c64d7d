/*
 * Result carrying the entity path as an array of integer ids, null when absent; inherits
 * ResponseBase.
 */
using VALSAFEN.Contracts.Shared;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Entity
{
    [DataContract(Namespace = "dorbevex.com")]
    public class GetEntityPathResult : ResponseBase, IMethodResultKeeperStrict
    {
        [DataMember]
        public int[] EntityIds { get; set; }
    }
}
