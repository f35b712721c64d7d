/*
 * Hourly is 1 through Monthly 4, the same numbers ScheduleType gives these names after its Unknown
 * 0.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.BackupSet.Business
{
	[DataContract(Namespace = "dorbevex.com")]
	public enum BackupSetScheduleType
	{
		[EnumMember]
		Hourly = 1,
		[EnumMember]
		Daily = 2,
		[EnumMember]
		Weekly = 3,
		[EnumMember]
		Monthly = 4,
	}
}
