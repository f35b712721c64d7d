using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Auth
{
    /// <summary>
    /// Request to retrieve authentication for specified token.
    /// </summary>
    [DataContract]
    public class AuthorizationRequest
    {
		/// <summary>
		/// Gets or sets the password authentication data.
		/// </summary>
		/// <value>
		/// The authenticate by password data.
		/// </value>
		[DataMember]
        public CredentialsAuthData AuthByPasswordData { get; set; }

		/// <summary>
		/// Gets or sets the token authentication data.
		/// </summary>
		/// <value>
		/// The authenticate by token data.
		/// </value>
		[DataMember]
        public TokenAuthData AuthByTokenData { get; set; }

		/// <summary>
		/// Gets or sets the access details.
		/// </summary>
		/// <value>
		/// The access details.
		/// </value>
        [DataMember]
        public AccessDetails AccessDetails { get; set; }
    }
}
