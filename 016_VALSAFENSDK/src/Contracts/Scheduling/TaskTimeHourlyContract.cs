/*
 * Time trigger that repeats every HourInterval hours, on top of the inherited StartTime and
 * EndTime.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.Scheduling
{
    [DataContract]
    public sealed class TaskTimeHourlyContract : TaskTimeBaseContract
    {
        [DataMember]
        public int HourInterval { get; set; }
    }
}
