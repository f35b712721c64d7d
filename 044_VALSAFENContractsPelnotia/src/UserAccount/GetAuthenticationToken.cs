using System.Runtime.Serialization;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Auth;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
	/// <summary>
	/// Represents a request to retrieve a GetAuthenticationToken by user name and password
	/// </summary>
	[DataContract(Namespace = Common.NamespaceUri)]
	public class GetAuthenticationTokenRequest
	{
		/// <summary>
		/// Gets a value which specifies the user name of the required entity
		/// </summary>
		[DataMember(IsRequired = true)]
		public string Username { get; set; }

		/// <summary>
		/// Gets a value which specifies the password of the required entity
		/// </summary>
		[DataMember(IsRequired = true)]
		public string Password { get; set; }

		/// <summary>
		/// The public ip address of the client that requests this operation
		/// </summary>
		/// <remarks>It's only for "public\\" services</remarks>
		[DataMember(IsRequired = false)]
		public string IpProvidedByClient { get; set; }

		/// <summary>
		/// Nullable and optional, so older clients can leave it out and it will be null.
		/// </summary>
		[DataMember(IsRequired = false)]
		public AuthApps? AuthApps { get; set; }
	}

	
	/// <summary>
	/// Represents a response which contains the GetAuthenticationToken
	/// </summary>
	[DataContract(Namespace = Common.NamespaceUri)]
	public class GetAuthenticationTokenResult
	{
		/// <summary>
		/// Gets or sets the GetAuthenticationToken
		/// </summary>
		[DataMember]
		public string Token { get; set; }

		/// <summary>
		/// Gets or sets an operation's result
		/// </summary>
		[DataMember]
		public GetAccountInfoResultEnum Result { get; set; }
	}
}
