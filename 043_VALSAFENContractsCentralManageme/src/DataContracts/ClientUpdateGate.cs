/*
 * Lists the gates that a client update event can name in its optional Gate field. Each EnumMember
 * goes on the wire by its name, so renaming a member changes the serialized value.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
	[DataContract]
	public enum ClientUpdateGate
	{
		[EnumMember]
		BuildType,

		[EnumMember]
		ClientVersionRange,

		[EnumMember]
		HostOS,

		[EnumMember]
		DotNet,

		[EnumMember]
		Entity,

		[EnumMember]
		AccountNameMask,

		[EnumMember]
		AccountNameHashcode,

		[EnumMember]
		AvailableFrom,

		[EnumMember]
		AutoUpgradeDisabled,

		[EnumMember]
		Authentication,

		[EnumMember]
		NoInternet,

		[EnumMember]
		BackupQueuePause
	}
}
