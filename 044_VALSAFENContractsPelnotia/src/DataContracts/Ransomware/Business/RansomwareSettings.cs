/*
 * Groups the ransomware criteria as an array returned inside GetRansomwareSettingsResult; the
 * array may be null.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Ransomware.Business
{
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    [DataContract(Namespace = "vendor.example")]
    public class RansomwareSettings
    {
        [DataMember]
        public RansomwareCriteria[] Criterias { get; set; }
    }
}
