/*
 * Holds one wildcard string; the contract leaves its pattern syntax and matching to the code that
 * uses it.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Ransomware.Business
{
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    [DataContract(Namespace = "vendor.example")]
    public class RansomwareCriteria
    {
        [DataMember]
        public string Wildcard { get; set; }
    }
}
