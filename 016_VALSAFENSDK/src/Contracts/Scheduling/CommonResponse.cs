/*
 * Error response with a code and a list of error details. EmitDefaultValue = false leaves null
 * members out of the serialized output.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.Scheduling
{
    [DataContract]
    public class CommonResponse
    {
        [DataMember(EmitDefaultValue = false)]
        public string ErrorCode { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public IEnumerable<ErrorDescription> ErrorDescription { get; set; }
    }
}
