/*
 * Success is zero, and values 1 and 2 are swapped relative to GetBackupPolicyResult, so a numeric
 * cast between the two mixes them up.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Entity
{
    [DataContract]
	public enum GetClientFooterDetailsResultEnum
	{
		[EnumMember]
		Success,
		[EnumMember]
		InvalidUserNameOrPassword,
		[EnumMember]
		InvalidInputParameters,
		[EnumMember]
		UnexpectedError
	}
}
