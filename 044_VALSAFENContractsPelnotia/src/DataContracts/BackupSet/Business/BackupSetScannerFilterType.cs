/*
 * Filters are numbered 1 to 5, while BackupPolicyFileType uses the same names numbered 0 to 4, so
 * the values differ by one.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.BackupSet.Business
{
	[DataContract(Namespace = "dorbevex.com")]
	public enum BackupSetScannerFilterType
	{
		[EnumMember]
		Documents = 1,
		[EnumMember]
		Images = 2,
		[EnumMember]
		Music = 3,
		[EnumMember]
		Video = 4,
		[EnumMember]
		Custom = 5,
	}
}
