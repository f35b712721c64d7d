/*
 * A network share listed in a Request's NetShares, with optional credentials. RemoteName must be
 * present when the share is deserialized.
 */
using System.Runtime.Serialization;

namespace DorbeVex.ObraLio.Contracts
{
    [DataContract]
    public class NetShare
    {
        [DataMember(IsRequired = true)]
        public string RemoteName { get; set; }
        
        [DataMember]
        public string LocalName { get; set; }
        
        [DataMember]
        public Credentials Credo { get; set; }
    }
}
