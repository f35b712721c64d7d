/*
 * Describes which monitor events to remove. RemoveMonitorEventFilterOption picks the scope, and
 * the remaining members carry the user, account type, system, job, backup type and entity.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
    [DataContract]
    public class RemoveMonitorEventFilter
    {
        [DataMember]
        public RemoveMonitorEventFilterOption RemoveMonitorEventFilterOption { get; set; }

        [DataMember]
        public string Username { get; set; }
        /// <summary>
        /// Optional, so an omitted account type reads as BackupAccount, 0.
        /// </summary>
        [DataMember(IsRequired = false)]
        public AccountType AccountType { get; set; }

        [DataMember]
        public string Systemname { get; set; }

        [DataMember]
        public string JobName { get; set; }
        [DataMember]
        public EventBackupType EventBackupType { get; set; }

        /// <summary>
        /// Unique identifier for e-store client (Vendors who use Central Management).
        /// </summary>
        [DataMember]
        public int EntityId { get; set; }
    }
}
