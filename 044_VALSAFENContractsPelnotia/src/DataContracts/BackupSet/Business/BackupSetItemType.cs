/*
 * Item kinds are numbered from 1, so zero names no member.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.BackupSet.Business
{
	[DataContract(Namespace = "dorbevex.com")]
	public enum BackupSetItemType
	{
		[EnumMember]
		File = 1,

		[EnumMember]
		Folder = 2,
	}
}
