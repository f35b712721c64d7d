/*
 * Delayed and PermanentFailure sit between Closed and Ignored, so Ignored is 4.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
	[DataContract]
	public enum ConnectWiseMonitoringTicketStatus
	{
		[EnumMember]
		Opened,
		[EnumMember]
		Closed,
		[EnumMember]
		Delayed,
		[EnumMember]
		PermanentFailure,
		[EnumMember]
		Ignored
	}
}
