/*
 * Response with one optional ScheduleTaskContract, where a missing Task element leaves Task null
 * after deserialization.
 */
using VALSAFEN.SDK.Contracts.Scheduling;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace VALSAFEN.SDK.Contracts.DataContracts.Responses
{
    [DataContract]
    public class ScheduleLoadResponse
    {
        [DataMember(IsRequired = false)]
        public ScheduleTaskContract Task { get; set; }
    }
}
