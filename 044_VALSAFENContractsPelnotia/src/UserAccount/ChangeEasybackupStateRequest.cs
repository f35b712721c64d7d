/*
 * Token-authenticated request to switch the Easybackup state on or off for a named system; all
 * three members are required.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
	[DataContract(Namespace = Common.NamespaceUri)]
	public class ChangeEasybackupStateRequest
	{
		[DataMember(IsRequired = true)]
		public string AuthenticationToken { get; set; }

		[DataMember(IsRequired = true)]
		public bool Enable { get; set; }

		[DataMember(IsRequired = true)]
		public string SystemName { get; set; }
	}
}
