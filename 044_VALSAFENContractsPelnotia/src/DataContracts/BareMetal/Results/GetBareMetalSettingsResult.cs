/*
 * Returns a system's bare-metal settings, which may be null, on top of whatever ResponseBase
 * carries; the class also implements IMethodResultKeeperStrict.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.BareMetal.Results
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using VALSAFEN.Contracts.Pelnotia.DataContracts.BareMetal.Business;
    using VALSAFEN.Contracts.Shared;

    [DataContract(Namespace = "vendor.example")]
    public class GetBareMetalSettingsResult : ResponseBase, IMethodResultKeeperStrict
    {
        [DataMember]
        public BareMetalSettings BareMetalSettings { get; set; }
    }
}
