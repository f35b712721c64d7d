/*
 * Passes a whole CaIntegrator object, not just an id, to ask for its users.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class GetCaUsersForIntegratorRequest
    {
        [DataMember]
        public CaIntegrator Integrator { get; set; }
    }
}
