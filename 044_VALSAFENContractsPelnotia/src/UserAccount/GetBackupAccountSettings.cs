/*
 * Token-based request and reply for backup settings; unlike the namespaced contracts, both use the
 * default data-contract namespace.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
	[DataContract]
	public class GetBackupAccountSettingsRequest
	{
		[DataMember(IsRequired = true)]
		public string AuthenticationToken { get; set; }
	}

	[DataContract]
	public class GetBackupAccountSettingsResult
	{
		[DataMember]
		public bool RemoteControlEnabled { get; set; }

		[DataMember]
		public GetAccountInfoResultEnum Result { get; set; }
	}
}
