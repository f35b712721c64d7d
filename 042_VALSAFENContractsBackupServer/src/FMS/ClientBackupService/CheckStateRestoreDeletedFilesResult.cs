/*
 * Reports on a deleted-file restore: its status, last update time, error text, counts of baselines
 * available and already restored, and a MethodResult.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService
{
    [DataContract(Name = "CheckStateRestoreDeletedFilesResult", Namespace = "filevault.example")]
    public class CheckStateRestoreDeletedFilesResult : IMethodResultKeeperStrict
    {
        [DataMember]
        public Int64 BaselinesAvailableToRestoreCount { get; set; }

        [DataMember]
        public RestoreMetadataDeletedFilesStatus CurrentStatus { get; set; }

        [DataMember]
        public DateTime? UpdatedDateUtc { get; set; }

        [DataMember]
        public string ErrorText { get; set; }

        /// <summary>
        /// Nullable, unlike BaselinesAvailableToRestoreCount, so a reply can leave the restored
        /// count null rather than reporting 0.
        /// </summary>
        [DataMember]
        public Int64? RestoredBaselinesCount { get; set; }
        
        [DataMember]
        public MethodResult Result { get; set; }
    }
}
