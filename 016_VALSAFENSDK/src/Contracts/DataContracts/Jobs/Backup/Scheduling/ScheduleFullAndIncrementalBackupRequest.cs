using System.Runtime.Serialization;
using VALSAFEN.SDK.Contracts.Scheduling;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup.Scheduling
{
	/// <summary>
	/// Represent a request for scheduling the full and the incremental Jobs. Wrapping the required fields from the end point.
	/// </summary>
	[DataContract]
	public abstract class ScheduleFullAndIncrementalBackupRequest : ScheduleBackupRequest
	{
		/// <summary>
		/// Specifies the task trigger time school for incremental task.
		/// </summary>
		[DataMember]
		public TaskTimeBaseContract IncrementalTaskTime { get; set; }

		/// <summary>
		/// Specifies the task trigger time school for full task.
		/// </summary>
		[DataMember]
		public TaskTimeBaseContract FullTaskTime { get; set; }
	}
}
