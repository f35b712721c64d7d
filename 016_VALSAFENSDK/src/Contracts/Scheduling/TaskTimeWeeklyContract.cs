/*
 * Weekly trigger that repeats every WeeksInterval weeks on the Weekdays value, with the interval
 * stored as a short like the daily one.
 */
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.Scheduling
{
    [DataContract]
    public sealed class TaskTimeWeeklyContract : TaskTimeBaseContract
    {
        [DataMember]
        public short WeeksInterval { get; set; }

        [DataMember]
        public Weekday Weekdays { get; set; }
    }
}
