/*
 * Sends bare-metal settings for a named system; only SystemName is required.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.BareMetal.Requests
{
    using System.Runtime.Serialization;
    using VALSAFEN.Contracts.Pelnotia.DataContracts.BareMetal.Business;

    [DataContract(Namespace = "vendor.example")]
    public class SetBareMetalSettingsRequest
    {
        [DataMember(IsRequired = false)]
        public string AuthenticationToken { get; set; }

        [DataMember(IsRequired = true)]
        public string SystemName { get; set; }

        /// <summary>
        /// Optional, so a request can arrive with null settings and the receiving side has to
        /// handle that.
        /// </summary>
        [DataMember(IsRequired = false)]
        public BareMetalSettings BareMetalSettings { get; set; }
    }
}
