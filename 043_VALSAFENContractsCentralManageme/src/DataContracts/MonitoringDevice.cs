/*
 * Monitoring snapshot of one device: entity id, account and system names, account type, mute flag,
 * its MonitoringBackup entries, and latest dates for backups, restore points, replication and
 * checks.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
    [DataContract]
    public class MonitoringDevice
    {
        [DataMember]
        public int EntityId { get; set; }

        [DataMember]
        public string AccountName { get; set; }

        [DataMember]
        public string SystemName { get; set; }

        [DataMember]
        public AccountType AccountType { get; set; }

		[DataMember]
		public MonitoringBackup[] MonitoringBackups { get; set; }

		[DataMember]
		public DateTime LastBackupClientDate { get; set; }

		/// <summary>
		/// Only the two restore point and completion dates use DateTimeOffset and keep their
		/// offsets; the other dates are plain DateTime.
		/// </summary>
		[DataMember]
		public DateTimeOffset? PrimaryLatestRestorePointDate { get; set; }

		[DataMember]
		public DateTimeOffset? LastBackupCompleteDate { get; set; }

		[DataMember]
        public bool IsMuted { get; set; }

		[DataMember(IsRequired = false)]
		public DateTime? LastReplOkClientDate { get; set; }

		[DataMember(IsRequired = false)]
		public DateTime? LastCheckClientDate { get; set; }

		[DataMember(IsRequired = false)]
		public Guid? LastCheckSshotGuid { get; set; }

		[DataMember(IsRequired = false)]
		public DateTime? CloudLatestRestorePointDate { get; set; }

        /// <summary>
        /// BootVerificationState is not nullable, so an absent value deserializes as the type's
        /// default.
        /// </summary>
        [DataMember(IsRequired = false)]
        public BootVerificationState BootVerificationState { get; set; }
    }
}
