/*
 * Adds one flag, HideSensitiveData, to the inherited identity; it defaults to false.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class GetApplicationSettingsRequest : AuthorizedRequest
    {
        [DataMember] public bool HideSensitiveData { get; set; }
    }
}
