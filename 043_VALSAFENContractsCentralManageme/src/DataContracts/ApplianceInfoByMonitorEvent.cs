using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
	/// <summary>
	/// Represents appliance information associated with a monitor event, such as system name, client version, and appliance ID.
	/// </summary>
	[DataContract]
	public class ApplianceInfoByMonitorEventDto
	{
		/// <summary>
		/// One entry per appliance, linking a monitor event to its system name, client version and
		/// appliance ID.
		/// </summary>
		[DataMember]
		public string SystemName { get; set; }

		[DataMember]
		public string ClientVersion { get; set; }

		[DataMember]
		public Guid ApplianceId { get; set; }
	}

	/// <summary>
	/// Represents a collection of appliance information related to monitor events.
	/// </summary>
	[DataContract]
	public class AppliancesInfoByMonitorEventsDto
    {
		/// <summary>
		/// May arrive null instead of empty, since the list is not created by the class.
		/// </summary>
		[DataMember]
		public List<ApplianceInfoByMonitorEventDto> MonitorEventsData { get; set; }
    }
}
