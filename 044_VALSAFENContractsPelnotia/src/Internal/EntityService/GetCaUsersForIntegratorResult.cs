/*
 * Returns the integrator's users as a list of CaAccountInfo entries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class GetCaUsersForIntegratorResult
    {
        [DataMember]
        public List<CaAccountInfo> Users { get; set; }
    }
}
