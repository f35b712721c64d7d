/*
 * Time trigger that repeats every DaysInterval days, where the short type caps the interval at
 * 32767.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.Scheduling
{
    [DataContract]
    public sealed class TaskTimeDailyContract : TaskTimeBaseContract
    {
        [DataMember]
        public short DaysInterval { get; set; }
    }
}
