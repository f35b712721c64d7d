/*
 * Monthly trigger that fires on DayOfMonth within the months given by the Months value, plus the
 * inherited start and end times.
 */
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.Scheduling
{
    [DataContract]
    public sealed class TaskTimeMonthlyContract : TaskTimeBaseContract
    {
        [DataMember]
        public int DayOfMonth { get; set; }

        [DataMember]
        public Months Months { get; set; }
    }
}
