/*
 * Numbers are explicit and leave gaps: None is 0, and no member takes 2 or 3.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Entity
{
    [DataContract]
	public enum EntityType
	{	
		[EnumMember]
		None = 0,
		[EnumMember]
		VALSAFEN = 1,
		[EnumMember]
		Wholesaler = 4,
		[EnumMember]
		Distributor = 5,
		[EnumMember]
		Company = 6
	}
}
