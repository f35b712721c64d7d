/*
 * Wraps an optional InternetSettingsContract with the caller's identity.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class SetInternetSettingsRequest : AuthorizedRequest
    {
        [DataMember] public InternetSettingsContract InternetSettings { get; set; }
    }
}
