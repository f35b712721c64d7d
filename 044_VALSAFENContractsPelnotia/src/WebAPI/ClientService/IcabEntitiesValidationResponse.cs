/*
 * Validation reply pairing a status code with the ids judged valid; both members are optional, so
 * ValidEntityIds may be null.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService
{
    [Serializable]
    [DataContract(Namespace = "dorbevex.com")]
    public class IcabEntitiesValidationResponse
    {
        [DataMember]
        public IcabEntitiesValidationResult Result { get; set; }

        [DataMember]
        public int[] ValidEntityIds { get; set; }
    }
}
