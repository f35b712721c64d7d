/*
 * Response wrapping the full UserSettingsContract in its UserSettings member.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Responses
{
    [DataContract]
    public class GetUserSettingsResponse
    {
        [DataMember]
        public UserSettingsContract UserSettings { get; set; }
    }
}
