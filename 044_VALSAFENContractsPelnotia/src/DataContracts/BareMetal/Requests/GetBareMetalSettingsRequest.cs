/*
 * Asks for a system's bare-metal settings; SystemName is required, while the authentication token
 * may be omitted.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.BareMetal.Requests
{
    using System.Runtime.Serialization;

    [DataContract(Namespace = "vendor.example")]
    public class GetBareMetalSettingsRequest
    {
        [DataMember(IsRequired = false)]
        public string AuthenticationToken { get; set; }

        [DataMember(IsRequired = true)]
        public string SystemName { get; set; }
    }
}
