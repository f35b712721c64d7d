/*
 * Abstract trigger that adds StartTime and EndTime, and every time-based trigger contract here
 * derives from it.
 */
using System;

namespace VALSAFEN.SDK.Contracts.Scheduling
{
    [System.Runtime.Serialization.DataContract]
    public abstract class TaskTimeBaseContract : TaskTriggerContract {
        [System.Runtime.Serialization.DataMember]
        public DateTime StartTime { get; set; }

        [System.Runtime.Serialization.DataMember]
        public DateTime EndTime { get; set; }
    }
}
