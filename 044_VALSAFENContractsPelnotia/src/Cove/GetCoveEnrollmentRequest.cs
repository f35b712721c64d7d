/*
 * Enrollment request naming a user, token, system name and installation Guid; all four members are
 * required, so a message omitting any one fails to deserialize.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Cove
{
    [DataContract(Namespace = "dorbevex.com")]
    public class GetCoveEnrollmentRequest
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
