/*
 * Concrete schedule action that adds an Arguments string and is registered as a known type on the
 * base action.
 */
using System;

namespace VALSAFEN.SDK.Contracts.Scheduling
{
    [System.Runtime.Serialization.DataContract]
    public class ScheduleTaskExeActionContract : ScheduleTaskActionContract
    {
        [System.Runtime.Serialization.DataMember]
        public String Arguments { get; set; }
    }
}
