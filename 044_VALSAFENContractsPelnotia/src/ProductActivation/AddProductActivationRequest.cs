/*
 * Carries what a client reports when it registers a product activation: the product, the operating
 * system it runs on, and optional identifiers such as entity, user, license key, installation and
 * system name.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.ProductActivation
{
    [DataContract(Namespace = "datavault.example")]
    public class AddProductActivationRequest
    {
        [DataMember(IsRequired = false)]
        public int? EntityId { get; set; }
        [DataMember(IsRequired = false)]
        public string UserName { get; set; }
        /// <summary>
        /// Only OsType and ProductName are required, and DataContractSerializer rejects a message
        /// that lacks either of them. The nullable optional members stay null when they are absent.
        /// </summary>
        [DataMember(IsRequired = true)]
        public OsType OsType { get; set; }
        [DataMember(IsRequired = false)]
        public OsBits? OsBits { get; set; }
        [DataMember(IsRequired = false)]
        public string OsEdition { get; set; }
        [DataMember(IsRequired = false)]
        public string OsVersion { get; set; }
        [DataMember(IsRequired = true)]
        public string ProductName { get; set; }
        [DataMember(IsRequired = false)]
        public string ProductVersion { get; set; }
        [DataMember(IsRequired = false)]
        public string LicenseKey { get; set; }
        [DataMember(IsRequired = false)]
        public Guid? InstallationId { get; set; }
        [DataMember(IsRequired = false)]
        public string SystemName { get; set; }
    }
}
