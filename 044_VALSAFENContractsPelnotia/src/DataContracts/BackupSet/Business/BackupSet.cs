/*
 * Carries one backup set as a single data-contract graph: the items to back up, network shares,
 * scanner settings, schedule and notification flags. It is sent in SetBackupSetRequest and
 * returned in GetBackupSetResult and SetBackupSetResult. Members marked required must appear in
 * the XML or deserialization fails.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.BackupSet.Business
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    [DataContract(Namespace = "vendor.example")]
    public class BackupSet
    {
        /// <summary>
        /// Nullable, so an absent element leaves null rather than DateTime.MinValue; the other
        /// optional members fall back to null or false.
        /// </summary>
        [DataMember]
        public DateTime? DateCreatedUtc { get; set; }

        [DataMember(IsRequired = true)]
        public long TotalSizeBytes { get; set; }

        [DataMember(IsRequired = true)]
        public BackupSetItem[] Items { get; set; }

        [DataMember]
        public BackupSetNetworkConnection[] NetworkConnections { get; set; }

        [DataMember]
        public bool IsBackupImmediately { get; set; }

        [DataMember]
        public bool IsScheduled { get; set; }

        [DataMember]
        public bool IsRunWhenNotLoggedOn { get; set; }

        [DataMember]
        public bool IsSendReportAfterBackup { get; set; }

        [DataMember]
        public string SendReportAfterBackupEmails { get; set; }

        [DataMember(IsRequired = true)]
        public BackupSetScannerType ScannerType { get; set; }

        [DataMember(IsRequired = true)]
        public BackupSetScanner BackupSetScanner { get; set; }

        [DataMember]
        public BackupSetSchedule BackupSetSchedule { get; set; }
    }
}
