/*
 * Returns the integrators as CaIntegrator entries, the type GetCaUsersForIntegratorRequest takes.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class GetCaIntegratorsResult
    {
        [DataMember]
        public List<CaIntegrator> Integrators { get; set; }
    }
}
