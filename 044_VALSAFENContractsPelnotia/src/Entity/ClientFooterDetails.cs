/*
 * Footer settings for the client: a registry key, positive and negative links, and a flag that
 * disables the message, all optional on the wire.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Entity
{
    [DataContract(Namespace = "dorbevex.com")]
    public class ClientFooterDetails
    {
        [DataMember]
        public string RegistryKey { get; set; }
        [DataMember]
        public string PositiveLink { get; set; }
        [DataMember]
        public string NegativeLink { get; set; }
        [DataMember]
        public bool IsMessageDisabled { get; set; }
    }
}
