/*
 * Schedules a backup policy, named by both id and name, under the multiple TaskTimes triggers it
 * inherits.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup.Scheduling
{
	[DataContract]
	public class ScheduleBackupPolicyRequest : ScheduleMultipleTriggersRequest
	{
		[DataMember]
		public string BackupPolicyId { get; set; }

		[DataMember]
		public string BackupPolicyName { get; set; }
	}
}
