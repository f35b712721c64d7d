using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
	/// <summary>
	/// Member names are the wire values, so adding one requires both sides to be updated together.
	/// </summary>
	[DataContract]
	public enum MigrationSnapshotEventType
	{
		/// <summary>
		/// The client packed and uploaded a snapshot.
		/// </summary>
		[EnumMember]
		SnapshotSent,

		/// <summary>
		/// Packing succeeded but the upload failed.
		/// </summary>
		[EnumMember]
		UploadFailed,

		/// <summary>
		/// The packed artifact was too large and was not uploaded.
		/// </summary>
		[EnumMember]
		ArtifactTooLarge,

		/// <summary>
		/// Today's snapshot was already sent.
		/// </summary>
		[EnumMember]
		SnapshotUpToDate,

		/// <summary>
		/// The migration key was unavailable.
		/// </summary>
		[EnumMember]
		MigrationKeyMissing,

		/// <summary>
		/// Recovery data was not available.
		/// </summary>
		[EnumMember]
		RecoveryDataUnavailable,

		/// <summary>
		/// Snapshot collection failed.
		/// </summary>
		[EnumMember]
		CollectionFailed,

		/// <summary>
		/// Snapshot collection gave way to other work.
		/// </summary>
		[EnumMember]
		CollectionGaveWay,

		/// <summary>
		/// Snapshot collection is turned off.
		/// </summary>
		[EnumMember]
		SnapshotCollectionOff,

		// Outcomes the client reports that have no name above; the server's numbers for them are
		// not known, so they follow on.
		[EnumMember]
		Collected,

		[EnumMember]
		None,

		[EnumMember]
		Interrupted,

		// The client's names for outcomes above (not on the wire).
		[XmlIgnore]
		Sent = SnapshotSent,
		[XmlIgnore]
		TooLarge = ArtifactTooLarge,
		[XmlIgnore]
		NoKey = MigrationKeyMissing,
		[XmlIgnore]
		RecoveryOutdated = RecoveryDataUnavailable,
		[XmlIgnore]
		Failed = CollectionFailed,
		[XmlIgnore]
		SnapshotOff = SnapshotCollectionOff
	}
}
