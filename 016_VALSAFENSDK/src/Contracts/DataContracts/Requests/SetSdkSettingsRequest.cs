/*
 * Wraps an optional SdkSettingsContract with the caller's identity.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class SetSdkSettingsRequest : AuthorizedRequest
    {
        [DataMember] public SdkSettingsContract SdkSettings { get; set; }
    }
}
