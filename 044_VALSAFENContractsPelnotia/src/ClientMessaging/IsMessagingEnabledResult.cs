/*
 * Single required flag answering an IsMessagingEnabledRequest; a reply missing it fails to
 * deserialize.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.ClientMessaging
{
    [DataContract(Namespace = "dorbevex.com")]
    public class IsMessagingEnabledResult
    {
        [DataMember(IsRequired = true)]
        public bool IsEnabled { get; set; }
    }
}
