using System.Runtime.Serialization;
using VALSAFEN.SDK.Contracts.Scheduling;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup.Scheduling
{
	/// <summary>
	/// Represent a request for scheduling for the scheudle backup job. Wrapping the required fields from the end point.
	/// </summary>
	[DataContract]
	public abstract class ScheduleSingleBackupRequest : ScheduleBackupRequest
	{
		/// <summary>
		/// Specifies task trigger time school.
		/// </summary>
		[DataMember]
		public TaskTimeBaseContract TaskTime { get; set; }
	}
}
