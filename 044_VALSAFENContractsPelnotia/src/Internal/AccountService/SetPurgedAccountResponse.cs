/*
 * Reports only the shared ResultCode of marking an account as purged; no other data comes back.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.Internal.AccountService
{
    [DataContract]
    public class SetPurgedAccountResponse
    {
        [DataMember]
        public ResultCode ResultCode { get; set; }
    }
}
