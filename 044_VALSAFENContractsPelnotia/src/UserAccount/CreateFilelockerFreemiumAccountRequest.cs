/*
 * Serialized request for creating an account, made of identity, credential, customer type,
 * referral and source fields, two optional strings and an account type enum. Both types declare
 * the same explicit contract namespace, so their serialized elements and enum values are qualified
 * by it.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
    [DataContract(Namespace = "dorbevex.com")]
    public class CreateFilelockerFreemiumAccountRequest
    {
        /// <summary>
        /// IsRequired makes deserialization fail when this element is missing from the incoming
        /// message.
        /// </summary>
        [DataMember(IsRequired = true)]
        public string FirstName { get; set; }

        [DataMember(IsRequired = true)]
        public string Username { get; set; }

        [DataMember(IsRequired = true)]
        public string Password { get; set; }

        [DataMember(IsRequired = true)]
        public string CustomerTypeCode { get; set; }

        /// <summary>
        /// Marked Obsolete yet still IsRequired, so every message must carry this element.
        /// </summary>
        [DataMember(IsRequired = true)]
        [Obsolete]
        public string SecretQuestion { get; set; }

        [DataMember(IsRequired = true)]
        [Obsolete]
        public string SecretAnswer { get; set; }

        [DataMember(IsRequired = true)]
        public string ReferralCode { get; set; }

        [DataMember(IsRequired = true)]
        public int EntitySource { get; set; }

        [DataMember(IsRequired = false)]
        public string CompanyName { get; set; }

        /// <summary>
        /// Serialized as the enum member name, Freemium or EnterpriseTrial, rather than its number.
        /// </summary>
        [DataMember(IsRequired = true)]
        public FileLockerAccountType AccountType { get; set; }

        [DataMember(IsRequired = false)]
        public string RevenueSource { get; set; }
    }

    [DataContract(Namespace = "dorbevex.com")]
    public enum FileLockerAccountType
    {
        [EnumMember]
        Freemium,

        [EnumMember]
        EnterpriseTrial
    }
}
