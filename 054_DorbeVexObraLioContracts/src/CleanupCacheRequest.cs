/*
 * Argument of IAgent.CleanupCache. Credo and CallingProcessName are IsRequired, so a message
 * missing either one fails to deserialize.
 */
using System.Runtime.Serialization;

namespace DorbeVex.ObraLio.Contracts
{
    [DataContract]
    public class CleanupCacheRequest
    {
        [DataMember(IsRequired = true)]
        public Credentials Credo { get; set; }

        [DataMember]
        public string WindowsUser { get; set; }

        [DataMember(IsRequired = true)]
        public string CallingProcessName { get; set; }
    }
}
