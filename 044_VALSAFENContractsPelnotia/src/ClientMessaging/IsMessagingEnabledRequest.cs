/*
 * Asks whether messaging is enabled for one user on one machine. All four members, including the
 * client clock, are required, so a partial request fails to deserialize.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.ClientMessaging
{
    [DataContract(Namespace = "dorbevex.com")]
    public class IsMessagingEnabledRequest
    {
        [DataMember(IsRequired = true)]
        public string UserName { get; set; }

        [DataMember(IsRequired = true)]
        public string EncryptPassword { get; set; }

        [DataMember(IsRequired = true)]
        public string SystemName { get; set; }

        [DataMember(IsRequired = true)]
        public DateTime ClientTime { get; set; }
    }
}
