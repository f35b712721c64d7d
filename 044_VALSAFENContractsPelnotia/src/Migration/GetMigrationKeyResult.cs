/*
 * Result returning a key id and public key as strings, each null when absent, beside the inherited
 * ResponseBase members.
 */
using VALSAFEN.Contracts.Shared;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Migration
{
    [DataContract(Namespace = "dorbevex.com")]
    public class GetMigrationKeyResult : ResponseBase, IMethodResultKeeperStrict
    {
        [DataMember]
        public string KeyId { get; set; }
        [DataMember]
        public string PublicKey { get; set; }
    }
}
