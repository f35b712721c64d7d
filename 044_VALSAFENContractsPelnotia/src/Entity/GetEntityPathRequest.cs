/*
 * Entity path request identified by user, token, system name and installation Guid; all four
 * members are required, so a message missing any fails to deserialize.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Entity
{
    [DataContract(Namespace = "dorbevex.com")]
    public class GetEntityPathRequest
    {
        [DataMember(IsRequired = true)]
        public string UserName { get; set; }
        [DataMember(IsRequired = true)]
        public string AuthenticationToken { get; set; }
        [DataMember(IsRequired = true)]
        public string SystemName { get; set; }
        [DataMember(IsRequired = true)]
        public Guid InstallationId { get; set; }
    }
}
