/*
 * Base serializable response carrying a MethodResult, with an explicit XML namespace for the data
 * contract.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia
{
    [DataContract(Namespace = "datavault.example")]
    public class ResponseBase
    {
        [DataMember]
        public MethodResult Result { get; set; }
    }
}
