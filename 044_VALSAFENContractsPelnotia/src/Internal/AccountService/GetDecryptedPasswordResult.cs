/*
 * Carries the ResultCode of a password lookup together with the password itself as a plain string
 * member.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.Internal.AccountService
{
    [DataContract]
    public class GetDecryptedPasswordResult
    {
        [DataMember]
        public ResultCode ResultCode { get; set; }

        [DataMember]
        public string Password { get; set; }
    }
}
