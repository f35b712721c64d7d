/*
 * Returns a system's ransomware settings, possibly null, alongside whatever ResponseBase carries;
 * the class also implements IMethodResultKeeperStrict.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Ransomware.Results
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using VALSAFEN.Contracts.Pelnotia.DataContracts.Ransomware.Business;
    using VALSAFEN.Contracts.Shared;

    [DataContract(Namespace = "vendor.example")]
    public class GetRansomwareSettingsResult : ResponseBase, IMethodResultKeeperStrict
    {
        /// <summary>
        /// Serialized after the base class's members; renaming it changes the element name on the
        /// wire.
        /// </summary>
        [DataMember]
        public RansomwareSettings Settings { get; set; }
    }
}
