/*
 * Reply to GetEventBackupIdRequest: IsFound reports whether an id was found, and BackupId carries
 * it.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.Responses
{
	[DataContract]
	public class GetEventBackupIdResponse
	{
		[DataMember]
		public string BackupId { get; set; }

		[DataMember]
		public bool IsFound { get; set; }
	}
}
