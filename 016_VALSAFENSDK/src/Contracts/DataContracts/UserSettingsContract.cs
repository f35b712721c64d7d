/*
 * Per-user configuration returned by GetUserSettingsResponse: a version string, the local backup,
 * recovery, temp and cache folders, filters, SSL, throttling, exclusions, cleanup rules and OST
 * backup.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts
{
    [DataContract]
    public class UserSettingsContract
    {
        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public string FolderLocalBackup { get; set; }

        [DataMember]
        public string FolderRecovery { get; set; }

        [DataMember]
        public string FolderTemp { get; set; }

        [DataMember]
        public string FolderCache { get; set; }

        /// <summary>
        /// Nested contracts serialize as child elements, and a null one is written as a nil
        /// element.
        /// </summary>
        [DataMember]
        public OnlineBackupFilterContract OnlineBackupFilter { get; set; }

        [DataMember]
        public bool EnableSSL { get; set; }

        [DataMember]
        public ThrottlingSettingsContract ThrottlingSettings { get; set; }

        [DataMember]
        public ExclusionFilesSettingsContract ExclusionFilesSettings { get; set; }

        [DataMember]
        public bool FileFolderRemoveUnchangedEnabled { get; set; }
        /// <summary>
        /// Nullable, so the day count can be sent as null separately from
        /// FileFolderRemoveUnchangedEnabled.
        /// </summary>
        [DataMember]
        public int? RemoveUnchangedFilesAfterDays { get; set; }

        [DataMember]
        public bool FileFolderRemoveDeletedEnabled { get; set; }
        /// <summary>
        /// Uses the same nullable pattern as RemoveUnchangedFilesAfterDays and is paired with
        /// FileFolderRemoveDeletedEnabled.
        /// </summary>
        [DataMember]
        public int? RemoveDeletedFilesAfterDays { get; set; }

        [DataMember]
        public bool BackupOstFiles { get; set; }
    }
}
