using System.Runtime.Serialization;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Auth
{
    /// <summary>
    /// Request to authenticate user
    /// </summary>
    [DataContract(Namespace = "datavault.example")]
    public class AuthenticateRequest
    {
		/// <summary>
		/// Gets or sets the username.
		/// </summary>
		/// <value>
		/// The username.
		/// </value>
        [DataMember(IsRequired = false)]
        public string Username { get; set; }
        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>
        /// The password.
        /// </value>
        [DataMember(IsRequired = false)]
        public string Password { get; set; }
		/// <summary>
		/// Gets or sets the authentication token.
		/// </summary>
		/// <value>
		/// The authentication token.
		/// </value>
        [DataMember(IsRequired = false)]
        public string AuthenticationToken { get; set; }

		/// <summary>
		/// Gets or sets the type of the token.
		/// </summary>
		/// <value>
		/// The type of the token.
		/// </value>
        [DataMember(IsRequired = true)]
        public AuthenticationTokenType TokenType { get; set; }
        
		/// <summary>
		/// Gets or sets the entity id.
		/// </summary>
		/// <value>
		/// The entity id.
		/// </value>
        [DataMember(IsRequired = false)]
        public int? EntityId { get; set; }
        

		/// <summary>
		/// Gets or sets the MFA data.
		/// </summary>
		/// <value>
		/// The MFA data.
		/// </value>
        [DataMember(IsRequired = false)]
        public MfaData MfaData { get; set; }

		/// <summary>
        /// Gets or sets the server name.
        /// </summary>
        /// <value>
        /// The server name.
        /// </value>
        [DataMember(IsRequired = false)]
        public string ServerName { get; set; }
    }
}
