/*
 * One-time trigger that adds a RunDateTime to the inherited StartTime and EndTime.
 */
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.Scheduling
{
    [DataContract]
    public sealed class TaskTimeOnceContract : TaskTimeBaseContract
    {
        [DataMember]
        public DateTime RunDateTime { get; set; }
    }
}
