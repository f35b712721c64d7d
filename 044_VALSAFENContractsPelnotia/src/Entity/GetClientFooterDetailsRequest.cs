/*
 * Footer lookup by credentials; the explicit Order puts UserName before Password on the wire, and
 * only UserName is required.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Entity
{
    [DataContract(Namespace = "dorbevex.com")]
    public class GetClientFooterDetailsRequest
    {
        [DataMember(IsRequired = true, Order = 0)]
        public string UserName { get; set; }
        [DataMember(Order = 1)]
        public string Password { get; set; }
    }
}
