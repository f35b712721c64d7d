/*
 * Monthly trigger keyed to a Weekday value instead of a day number, within the given Months, plus
 * the inherited start and end times.
 */
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.Scheduling
{
    [DataContract]
    public sealed class TaskTimeMonthlyDowContract : TaskTimeBaseContract
    {
        [DataMember]
        public Weekday Weekday { get; set; }

        [DataMember]
        public Months Months { get; set; }
    }
}
