/*
 * Pairs the shared ResultCode of an authentication call with the UserAccountStatus of the account,
 * both sent back in one data contract.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;
using VALSAFEN.Contracts.Pelnotia.UserAccount;

namespace VALSAFEN.Contracts.Pelnotia.Internal.AccountService
{
    [DataContract]
    public class AuthenticateResult
    {
        [DataMember]
        public ResultCode ResultCode { get; set; }

        [DataMember]
        public UserAccountStatus UserAccountStatus { get; set; }
    }
}
