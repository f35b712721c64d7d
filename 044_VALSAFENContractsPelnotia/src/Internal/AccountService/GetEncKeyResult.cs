/*
 * Carries the ResultCode of an encryption key lookup with the key as a string, in the same shape
 * as the password result.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.Internal.AccountService
{
    [DataContract]
    public class GetEncKeyResult
    {
        [DataMember]
        public ResultCode ResultCode { get; set; }

        [DataMember]
        public string EncryptionKey { get; set; }
    }
}
