using System.Runtime.Serialization;
#pragma warning disable 1591

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Auth
{
    /// <summary>
    /// Represents input parameters for the <seealso cref="MethodBC.GetAuthentication" />
    /// </summary>
    [DataContract(Namespace = "datavault.example")]
    public class GetAuthenticationRequest
    {
        /// <summary>
        /// Gets or sets the authentication token.
        /// </summary>
        /// <value>
        /// The authentication token.
        /// </value>
        [DataMember(IsRequired = true)]
        public string AuthenticationToken { get; set; }

        /// <summary>
        /// Gets or sets the type of the token.
        /// </summary>
        /// <value>
        /// The type of the token.
        /// </value>
        [DataMember(IsRequired = true)]
        public AuthenticationTokenType? TokenType { get; set; }
    }
}
