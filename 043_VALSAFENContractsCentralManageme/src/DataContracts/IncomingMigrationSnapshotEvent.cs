/*
 * Carries one migration snapshot outcome reported by a client: who sent it, what happened, and
 * optional file counts, source details, stage timings and artifact size. When a member is missing
 * from the payload, the data contract deserializer leaves it at its default value. That default is
 * null for the nullable counts, times and sizes, and false for SnapshotSkippedForToday.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
	/// <summary>
	/// Represents an incoming migration snapshot event from a client, containing details such as account
	/// name, system name, and event type, used for tracking migration snapshot outcomes within the MMS.
	/// </summary>
	[DataContract]
	public class IncomingMigrationSnapshotEvent
	{
		[DataMember]
		public string AccountName { get; set; }

		[DataMember]
		public string SystemName { get; set; }

		[DataMember]
		public MigrationSnapshotEventType MigrationSnapshotEventType { get; set; }

		[DataMember]
		public DateTimeOffset ClientDate { get; set; }

		[DataMember(IsRequired = false)]
		public string ClientVersion { get; set; }

		/// <summary>
		/// A plain bool, so an absent value reads as false rather than unknown.
		/// </summary>
		[DataMember(IsRequired = false)]
		public bool SnapshotSkippedForToday { get; set; }

		/// <summary>
		/// The counts are nullable so that a missing count stays distinct from a reported zero.
		/// </summary>
		[DataMember(IsRequired = false)]
		public int? KnownFileCount { get; set; }

		[DataMember(IsRequired = false)]
		public int? PresentFileCount { get; set; }

		[DataMember(IsRequired = false)]
		public int? SkippedFileCount { get; set; }

		[DataMember(IsRequired = false)]
		public string SnapshotFormat { get; set; }

		/// <summary>
		/// A plain DateTime, unlike ClientDate's DateTimeOffset, so no UTC offset travels with
		/// these values.
		/// </summary>
		[DataMember(IsRequired = false)]
		public DateTime? SourceLatestBackup { get; set; }

		[DataMember(IsRequired = false)]
		public DateTime? SourceRefreshedUtc { get; set; }

		[DataMember(IsRequired = false)]
		public string SourceState { get; set; }

		/// <summary>
		/// The stage timings are in milliseconds and are held as long values.
		/// </summary>
		[DataMember(IsRequired = false)]
		public long? WalkMilliseconds { get; set; }

		[DataMember(IsRequired = false)]
		public long? PackMilliseconds { get; set; }

		[DataMember(IsRequired = false)]
		public long? UploadMilliseconds { get; set; }

		[DataMember(IsRequired = false)]
		public long? ArtifactSize { get; set; }

		[DataMember(IsRequired = false)]
		public string Summary { get; set; }
	}
}
