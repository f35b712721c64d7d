/*
 * Registered appliance details: its Guid, system type, protected capacity and primary appliance
 * name.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.ApplianceService.Business
{
    [DataContract]
    public class RegisteredAppliance
    {
        [DataMember]
        public Guid Uuid { get; set; }

        [DataMember]
        public SystemType SystemType { get; set; }
        
        /// <summary>
        /// Nullable, like the byte count below, so a missing value stays null rather than reading
        /// as zero.
        /// </summary>
        [DataMember]
        public int? PurchasedProtectedGb { get; set; }
        
        [DataMember]
        public long? PrimarySpaceProtectedBytes { get; set; }
        
        [DataMember]
        public string PrimaryApplianceName { get; set; }
    }

    [DataContract]
    public enum SystemType
    {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        Appliance,
        [EnumMember]
        DrAppliance,
        [EnumMember]
        DrLite
    }
}
