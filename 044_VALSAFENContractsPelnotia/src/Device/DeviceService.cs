/*
 * Defines the wire contract for reading a device's cache settings. A GetDeviceSettingsRequest
 * identifies the caller, the system and the installation, and a GetDeviceSettingsResult returns a
 * DeviceSettings. Any status members the result needs come from ResponseBase, since the result
 * itself adds only DeviceSettings.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.Device
{
    [DataContract(Namespace = "datavault.example")]
    public class DeviceSettings
    {
        [DataMember]
        public DeviceCachingLevels CachingLevel { get; set; }
        [DataMember]
        public int IntelliCacheMinSizeMb { get; set; }
        [DataMember]
        public int IntelliCacheMaxSizeMb { get; set; }
        [DataMember]
        public string CacheFolderPath { get; set; }
    }

    [DataContract(Namespace = "datavault.example")]
    public class GetDeviceSettingsRequest
    {
        /// <summary>
        /// IsRequired makes DataContractSerializer throw a SerializationException when this element
        /// is missing from an incoming message, and the same holds for the three members below.
        /// </summary>
        [DataMember(IsRequired = true)]
        public string UserName { get; set; }
        [DataMember(IsRequired = true)]
        public string AuthenticationToken { get; set; }
        [DataMember(IsRequired = true)]
        public string SystemName { get; set; }
        [DataMember(IsRequired = true)]
        public Guid InstallationId { get; set; }
    }

    [DataContract(Namespace = "datavault.example")]
    public class GetDeviceSettingsResult : ResponseBase, IMethodResultKeeperStrict
    {
        [DataMember]
        public DeviceSettings DeviceSettings { get; set; }
    }
}
