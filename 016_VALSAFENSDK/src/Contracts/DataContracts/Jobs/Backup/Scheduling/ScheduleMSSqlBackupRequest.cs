using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup.Scheduling
{
	/// <summary>
	/// Represent a request for scheduling the MSSql Backup services. Wrapping the required fields from the front end.
	/// </summary>
	[DataContract]
	public class ScheduleMSSqlBackupRequest : ScheduleFullAndIncrementalBackupRequest
	{
	}
}
