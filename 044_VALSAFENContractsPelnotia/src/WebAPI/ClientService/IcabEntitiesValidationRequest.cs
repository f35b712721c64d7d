/*
 * Validation request with a token and the entity ids to check; neither member is required, so
 * either may arrive null.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService
{
    [Serializable]
    [DataContract(Namespace = "dorbevex.com")]
    public class IcabEntitiesValidationRequest
    {
        [DataMember]
        public string AuthenticationToken { get; set; }

        [DataMember]
        public int[] EntityIds { get; set; }
    }
}
