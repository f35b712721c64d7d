using System.Runtime.Serialization;
#pragma warning disable 1591

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Auth
{
	/// <summary>
	/// Represents input parameters for the <seealso cref="MethodBC.GetAuthorization"/>
	/// </summary>
	[DataContract(Namespace = "datavault.example")]
	public class GetAuthorizationRequest
	{
		/// <summary>
		/// Gets or sets the authentication token.
		/// </summary>
		/// <value>
		/// The authentication token.
		/// </value>
		[DataMember]
		public string AuthenticationToken { get; set; }

		/// <summary>
		/// Gets or sets the name of the user.
		/// </summary>
		/// <value>
		/// The name of the user.
		/// </value>
		[DataMember]
		public string UserName { get; set; }

		/// <summary>
		/// Gets or sets the password.
		/// </summary>
		/// <value>
		/// The password.
		/// </value>
		[DataMember]
		public string Password { get; set; }

		/// <summary>
		/// Gets or sets the type of the token.
		/// </summary>
		/// <value>
		/// The type of the token.
		/// </value>
		[DataMember]
		public AuthenticationTokenType TokenType { get; set; }
	}
}
