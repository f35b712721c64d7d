/*
 * States are numbered 0 to 3 in order, and Enabled is zero, so it is the default.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount
{
	public enum EasyBackupState
	{
		[EnumMember]
		Enabled,

		[EnumMember]
		Disabled,

		[EnumMember]
		Absent,

		[EnumMember]
		EasyBackupDisabledByDefault
	}
}
