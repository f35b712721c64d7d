/*
 * Migration key request naming a user and token; both are required, so a message missing either
 * fails to deserialize.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Migration
{
    [DataContract(Namespace = "dorbevex.com")]
    public class GetMigrationKeyRequest
    {
        [DataMember(IsRequired = true)]
        public string UserName { get; set; }
        [DataMember(IsRequired = true)]
        public string AuthenticationToken { get; set; }
    }
}
