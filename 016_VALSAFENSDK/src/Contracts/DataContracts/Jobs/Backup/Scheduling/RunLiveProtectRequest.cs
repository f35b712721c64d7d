/*
 * Authorized request to run live protection, carrying an account name, a principal name and a flag
 * for hiding the task.
 */
using System.Runtime.Serialization;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup.Scheduling
{
	[DataContract]
	public class RunLiveProtectRequest : AuthorizedRequest
	{
		[DataMember]
		public string AccountName { get; set; }
		[DataMember]
		public bool HideTask { get; set; }
		[DataMember]
		public string PrincipalName { get; set; }
	}
}
