/*
 * Response carrying two schedule tasks, full and incremental; both are optional, so either one may
 * deserialize as null when it is missing.
 */
using VALSAFEN.SDK.Contracts.Scheduling;
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Responses
{
    [DataContract]
    public class ScheduleFullAndIncrementalLoadResponse
    {
        [DataMember(IsRequired = false)]
        public ScheduleTaskContract Full { get; set; }

        [DataMember(IsRequired = false)]
        public ScheduleTaskContract Incremental { get; set; }
    }
}
