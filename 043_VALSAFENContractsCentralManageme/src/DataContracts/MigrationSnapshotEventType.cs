using System.Runtime.Serialization;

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
		SnapshotCollectionOff
	}
}
