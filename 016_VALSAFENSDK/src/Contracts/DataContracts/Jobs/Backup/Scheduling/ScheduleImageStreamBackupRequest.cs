/*
 * Single-trigger backup scheduling request that also carries a FolderId string beside its
 * inherited TaskTime.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup.Scheduling
{
	[DataContract]
	public class ScheduleImageStreamBackupRequest : ScheduleSingleBackupRequest
	{
		[DataMember]
		public string FolderId { get; set; }
	}
}
