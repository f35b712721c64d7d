using System.Runtime.Serialization;
using VALSAFEN.SDK.Contracts.Scheduling;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup.Scheduling
{
	/// <summary>
	/// Represent a request for scheduling for the scheudle backup policy job. Wrapping the required fields from the end point.
	/// </summary>
	[DataContract]
	public abstract class ScheduleMultipleTriggersRequest : ScheduleBackupRequest
	{
		/// <summary>
		/// Specifies multiple task triggers for the schedule backup policy service.
		/// </summary>
		[DataMember]
		public TaskTimeBaseContract[] TaskTimes { get; set; }
	}
}
