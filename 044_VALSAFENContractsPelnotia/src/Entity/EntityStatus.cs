/*
 * Values are explicit, 1 to 3, so zero names no status.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Entity
{
	[DataContract]
	public enum EntityStatus
	{
		[EnumMember]
		Active = 1,
		[EnumMember]
		Suspended = 2,
		[EnumMember]
		Canceled = 3
	}
}
