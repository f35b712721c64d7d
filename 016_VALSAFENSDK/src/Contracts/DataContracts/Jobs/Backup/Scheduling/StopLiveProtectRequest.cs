/*
 * Authorized request to stop live protection that carries only an account name, unlike
 * RunLiveProtectRequest.
 */
using System.Runtime.Serialization;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup.Scheduling
{
	[DataContract]
	public class StopLiveProtectRequest : AuthorizedRequest
	{
		[DataMember]
		public string AccountName { get; set; }
	}
}
