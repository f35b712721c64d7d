/*
 * Base scheduling request that adds the logon information for running the schedule to
 * ScheduleWithAccountNameRequest.
 */
using System.Runtime.Serialization;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup.Scheduling
{
	[DataContract]
	public class ScheduleBackupRequest : ScheduleWithAccountNameRequest
	{
		[DataMember]
		public BackupScheduleLogonInfoContract BackupScheduleLogonInfo { get; set; }
	}
}
