/*
 * Response wrapping an AccountInfoContract, where AccountInfo stays null if the element is absent.
 */
using VALSAFEN.SDK.Contracts.DataContracts;
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Responses
{
    [DataContract]
    public class GetAccountInfoResponse
    {
        [DataMember]
        public AccountInfoContract AccountInfo { get; set; }
    }
}
