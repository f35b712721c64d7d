/*
 * Exchange scheduling request adding nothing to the inherited full and incremental task times.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup.Scheduling
{
	[DataContract]
	public class ScheduleExchangeBackupRequest : ScheduleFullAndIncrementalBackupRequest
	{ }
}
