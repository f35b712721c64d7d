using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup.Scheduling
{
	/// <summary>
	/// Represent a request for scheduling the Baremetal backup job. Wrapping the required fields from the end point.
	/// </summary>
	[DataContract]
	public class ScheduleBaremetalBackupRequest : ScheduleFullAndIncrementalBackupRequest
	{
	}
}
