/*
 * Returns application settings in two parts: proxy settings in InternetSettings and SDK switches
 * in SdkSettings.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Responses
{
    [DataContract]
    public class GetApplicationSettingsResponse
    {
        [DataMember]
        public InternetSettingsContract InternetSettings { get; set; }

        [DataMember]
        public SdkSettingsContract SdkSettings { get; set; }
    }
}
