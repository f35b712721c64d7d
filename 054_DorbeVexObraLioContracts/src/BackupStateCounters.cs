/*
 * Snapshot of a running backup's counters, sent from the agent to its monitor through
 * IAgentMonitor.Ping and NotifyBackupStateChanged. Most categories are a long count paired with a
 * long size: uploaded, unchanged, failed, modified and locally protected files, plus databases.
 * Fails uses FailTypeInfo from the VALSAFEN EmailRelay contracts, so both ends need that type to
 * read the message back.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Pelnotia.EmailRelay;

namespace DorbeVex.ObraLio.Contracts
{
    [DataContract]
    public class BackupStateCounters
    {
        [DataMember] public long UploadedFilesCount { get; set; }

        [DataMember] public long UploadedFilesSize { get; set; }

        [DataMember] public long UploadedActualFilesSize { get; set; }

        [DataMember] public long UnchangedFilesCount { get; set; }

        [DataMember] public long UnchangedFilesSize { get; set; }

        [DataMember] public long FailedFilesCount { get; set; }

        [DataMember] public long FailedFilesSize { get; set; }

        /// <summary>
        /// There is no initializer, so Fails stays null unless the sender sets it.
        /// </summary>
        [DataMember]
        public List<FailTypeInfo> Fails { get; set; }

        [DataMember]
        public long TotalFilesCount { get; set; }

        [DataMember]
        public long TotalFilesSize { get; set; }

        [DataMember]
        public bool IsCanceled { get; set; }

        [DataMember]
        public string Error { get; set; }

        /// <summary>
        /// An unset DateCreated arrives as DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime DateCreated { get; set; }

        [DataMember]
        public long CurrentProgress { get; set; }

        /// <summary>
        /// FileStatuses holds several files' states, while LastUpdatedFile holds a single one; both
        /// are FileState objects and either may be null.
        /// </summary>
        [DataMember]
        public FileState[] FileStatuses { get; set; }

        [DataMember]
        public FileState LastUpdatedFile { get; set; }

        [DataMember]
        public long BackupsetFilesCount { get; set; }

        [DataMember]
        public long BackupsetFilesSize { get; set; }

        [DataMember]
        public long CurrentStepSizeToProcess { get; set; }

        [DataMember]
        public long DatabasesUploaded { get; set; }

        [DataMember]
        public long DatabasesUploadedSize { get; set; }

        [DataMember]
        public long FailedDataBaseSize { get; set; }

        [DataMember]
        public long FailedDatabaseCount { get; set; }

        [DataMember]
        public long ModifiedFilesCount { get; set; }

        [DataMember]
        public long ModifiedFilesSize { get; set; }

        [DataMember]
        public long LocallyProtectedFilesCount { get; set; }

        [DataMember]
        public long LocallyProtectedFilesSize { get; set; }

        /// <summary>
        /// ProgressPercent and IsProgressPercent travel as a pair, the same pair BackupSummary
        /// carries.
        /// </summary>
        [DataMember]
        public int ProgressPercent { get; set; }

        [DataMember]
        public bool IsProgressPercent { get; set; }
    }
}
