using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
	/// <summary>
	/// With plain EnumMember the wire value is the member name, so renaming a member breaks older
	/// peers while reordering does not.
	/// </summary>
	[DataContract]
	public enum ClientUpdateEventType
	{
		/// <summary>
		/// The client applied the update package successfully.
		/// </summary>
		[EnumMember]
		UpdateCompleted,

		/// <summary>
		/// The client tried to apply an update package but failed.
		/// </summary>
		[EnumMember]
		UpdateFailed,

		/// <summary>
		/// The client checked the server and did not need to update because it was already current.
		/// </summary>
		[EnumMember]
		UpToDate,

		/// <summary>
		/// The client found an update package but it was blocked before installation.
		/// </summary>
		[EnumMember]
		UpdateBlocked,

		/// <summary>
		/// The client could not complete the server check before it could decide whether to update.
		/// </summary>
		[EnumMember]
		CheckFailed,
		/// <summary>
		/// The client checked the server and found a newer version it may install.
		/// </summary>
		[EnumMember]
		UpdateAvailable
	}
}
