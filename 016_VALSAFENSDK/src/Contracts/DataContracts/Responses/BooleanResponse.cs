/*
 * Response that carries one boolean Result, which ScheduleResponse inherits unchanged.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Responses
{
    [DataContract]
    public class BooleanResponse
    {
        [DataMember]
        public bool Result { get; set; }
    }
}
