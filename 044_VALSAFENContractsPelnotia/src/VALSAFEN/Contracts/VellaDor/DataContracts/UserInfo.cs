/*
 * Serializable data contract reporting whether an account was created, together with its user
 * name, payment plan ID and UserAccountStatus.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Pelnotia.UserAccount;

namespace VALSAFEN.Contracts.VellaDor.DataContracts
{
    [DataContract]
    public class UserInfo
    {
        [DataMember]
        public bool AccountCreated { get; set; }

        [DataMember]
        public string Username { get; set; }

        [DataMember]
        public int PaymentPlanId { get; set; }

        [DataMember]
        public UserAccountStatus AccountStatus { get; set; }
    }
}
