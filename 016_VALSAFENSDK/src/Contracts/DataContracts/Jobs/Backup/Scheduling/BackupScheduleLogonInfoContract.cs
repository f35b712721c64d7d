using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup.Scheduling
{
	/// <summary>
	/// Represent information about admin who can start the scheduled backup.
	/// </summary>
	[DataContract]
	public class BackupScheduleLogonInfoContract
	{
		/// <summary>
		/// Represents logon information. for the admin which has permission to create the scheduled backup (ex: starting a scheduled backup).
		/// </summary>
		[DataMember]
		public WindowsCredentialsContract BackupAs { get; set; }

		/// <summary>
		/// Specifies the principal name for the backup schedule.
		/// </summary>
		[DataMember]
		public string PrincipalName { get; set; }
	}
}
