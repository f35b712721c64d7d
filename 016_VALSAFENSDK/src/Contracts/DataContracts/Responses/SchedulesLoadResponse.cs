/*
 * Response listing schedule tasks as an array of ScheduleTaskContract, each one with its triggers
 * and actions.
 */
using VALSAFEN.SDK.Contracts.Scheduling;
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Responses
{
    [DataContract]
    public class SchedulesLoadResponse
    {
        [DataMember]
        public ScheduleTaskContract[] Tasks { get; set; }
    }
}
