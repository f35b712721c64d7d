/*
 * One backup job, sent through IAgent.NewBackupRequest or SoftRestart and listed by GetQueue.
 * Credo and CallingProcessName must be present when it is deserialized. Type may combine several
 * BackupType bits.
 */
using System;
using System.Runtime.Serialization;

namespace DorbeVex.ObraLio.Contracts
{
    [DataContract]
    public class Request
    {
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Guid.Empty until a session id is assigned.
        /// </summary>
        [DataMember]
        public Guid BackupSessionId { get; set; }

        [DataMember(IsRequired = true)]
        public Credentials Credo { get; set; }

        [DataMember]
        public string WindowsUser { get; set; }

        [DataMember]
        public DateTime StartTime { get; set; }

        [DataMember]
        public BackupType Type { get; set; }

        [DataMember]
        public DateTime EndTime { get; set; }

        /// <summary>
        /// Null when the sender gives no shares.
        /// </summary>
        [DataMember]
        public NetShare[] NetShares { get; set; }

        [DataMember]
        public bool IgnorePolicy { get; set; }

        [DataMember]
        public ScheduleTypes ScheduleType { get; set; }

        [DataMember(IsRequired = true)]
        public string CallingProcessName { get; set; }
    }
}
