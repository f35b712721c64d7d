/*
 * Pairs the history event id of the last finished backup with a MonitoringBackup describing the
 * backup in progress.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
    [DataContract]
    public class MonitoringBackupProgress
    {
        [DataMember]
        public long LastFinishedBackupHistoryEventId { get; set; }
        [DataMember]
        public MonitoringBackup BackupProgress { get; set; }
    }
}
