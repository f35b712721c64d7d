/*
 * Requests the backup id for one event, identified by account name and type, appliance id, system
 * name and job name.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace VALSAFEN.Contracts.CentralManagement.Requests
{
	[DataContract]
	public class GetEventBackupIdRequest
	{
		[DataMember]
		public string AccountName { get; set; }

		/// <summary>
		/// This type is fully qualified because the DataContracts namespace is not imported here.
		/// </summary>
		[DataMember]
		public VALSAFEN.Contracts.CentralManagement.DataContracts.AccountType AccountType { get; set; }

		[DataMember]
		public Guid ApplianceId { get; set; }

		[DataMember]
		public string SystemName { get; set; }

		[DataMember]
		public string JobName { get; set; }
	}
}
