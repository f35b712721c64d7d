/*
 * Answers a set request without declaring any members of its own, so all it carries comes from
 * ResponseBase; it also implements IMethodResultKeeperStrict.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.BareMetal.Results
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using VALSAFEN.Contracts.Pelnotia.DataContracts.BareMetal.Business;
    using VALSAFEN.Contracts.Shared;

    [DataContract(Namespace = "vendor.example")]
    public class SetBareMetalSettingsResult : ResponseBase, IMethodResultKeeperStrict
    {
    }
}
