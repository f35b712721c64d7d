/*
 * Serializable recovery settings that tie a configuration ID to a backup cluster ID, with a base
 * URL template, a full-recovery flag and optional limits.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.BackupServerService
{
    [DataContract]
    public class DisasterRecoveryConfig
    {
        [DataMember]
        public int DisasterRecoveryConfigID { get; set; }

        [DataMember]
        public int BackupClusterID { get; set; }

        [DataMember]
        public string BaseUrlTemplate { get; set; }

        [DataMember]
        public bool ForceFullRecovery { get; set; }

        /// <summary>
        /// Nullable, like the two limits below, so an unset value stays distinct from zero when
        /// serialized.
        /// </summary>
        [DataMember]
        public int? RecoveryThreadsCount { get; set; }

        [DataMember]
        public int? CpuCountLimit { get; set; }

        [DataMember]
        public long? RamSizeLimit { get; set; }
    }
}
