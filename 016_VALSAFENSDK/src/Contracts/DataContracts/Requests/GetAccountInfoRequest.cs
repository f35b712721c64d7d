/*
 * Refresh is optional on the wire and reads as false when absent.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class GetAccountInfoRequest : AuthorizedRequest
    {
        [DataMember(IsRequired = false)] public bool Refresh { get; set; }
    }
}
