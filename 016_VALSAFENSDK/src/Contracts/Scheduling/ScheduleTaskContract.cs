/*
 * Describes a scheduled task: its name, polymorphic triggers and actions, logon type, data string,
 * next run time, user id and end time.
 */
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.Scheduling
{
    [DataContract]
    public class ScheduleTaskContract
    {
        [DataMember(IsRequired = true, EmitDefaultValue = false)]
        public String Name { get; set; }

        [DataMember(IsRequired = true, EmitDefaultValue = false)]
        public TaskTriggerContract[] Triggers { get; set; }

        [DataMember(IsRequired = true, EmitDefaultValue = false)]
        public ScheduleTaskActionContract[] Actions { get; set; }

        [DataMember]
        public LogonTypesContract LogonType { get; set; }

        [DataMember]
        public String Data { get; set; }

        /// <summary>
        /// This member is required and never emitted at its default, so a NextRunTime equal to
        /// DateTime.MinValue makes serialization throw, as a null Name, Triggers or Actions also
        /// does.
        /// </summary>
        [DataMember(IsRequired = true, EmitDefaultValue = false)]
        public DateTime NextRunTime { get; set; }

        [DataMember]
        public String UserId { get; set; }

        [DataMember]
        public DateTime EndTime { get; set; }
    }
}
