using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
    /// <summary>
    /// Represents product license
    /// </summary>
    [Serializable]
    [DataContract]
    [XmlType(TypeName = "ProductLicenseContract")]
    public class ProductLicense
    {
        /// <summary>
        /// Gets or sets backup license
        /// </summary>
        public Products Product { get; set; }

        /// <summary>
        /// Gets or sets license type
        /// </summary>
        public ProductLicenseType LicenseType { get; set; }

        /// <summary>
        /// Gets or sets license file name
        /// </summary>
        public string LicenseFileName { get; set; }

        /// <summary>
        /// Gets a product name
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// Gets a product serial number
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets license data in binary format
        /// </summary>
        public byte[] LicenseData { get; set; }
    }
}
