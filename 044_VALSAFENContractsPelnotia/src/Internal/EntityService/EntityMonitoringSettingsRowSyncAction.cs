/*
 * One differing monitoring settings row: its backup-not-run error and warning day limits, an
 * override flag and a one-char SyncAction. Unlike its result wrapper, this class itself has no
 * [DataContract] attribute.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    public class EntityMonitoringSettingsRowSyncAction
    {
        [DataMember]
        public int EntityID { get; set; }

        [DataMember]
        public int BackupNotRunErrorDays { get; set; }

        [DataMember]
        public int BackupNotRunWarningDays { get; set; }

        [DataMember]
        public bool OverrideParentBackupNotRunSettings { get; set; }

        [DataMember]
        public char SyncAction { get; set; }
    }
}
