/*
 * Key and message pair describing one error; null members are left out when serialized.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.Scheduling
{
    [DataContract]
    public class ErrorDescription
    {
        [DataMember(EmitDefaultValue = false)]
        public string Key { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Message { get; set; }
    }
}
