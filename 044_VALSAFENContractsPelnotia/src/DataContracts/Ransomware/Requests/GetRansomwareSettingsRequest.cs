/*
 * Asks for a system's ransomware settings; SystemName must be present, while the authentication
 * token may be left out.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Ransomware.Requests
{
    using System.Runtime.Serialization;

    [DataContract(Namespace = "vendor.example")]
    public class GetRansomwareSettingsRequest
    {
        [DataMember(IsRequired = false)]
        public string AuthenticationToken { get; set; }

        [DataMember(IsRequired = true)]
        public string SystemName { get; set; }
    }
}
