using System.Runtime.Serialization;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Auth
{
    /// <summary>
    /// Represents output data for MethodBC.GetAuthorization request
    /// </summary>
    [DataContract(Namespace = "datavault.example")]
    public class GetAuthorizationResult
    {
        /// <summary>
        /// Gets or sets the token information.
        /// </summary>
        /// <value>
        /// The token information.
        /// </value>
        [DataMember(IsRequired = false)]
        public AuthenticationTokenInfo TokenInfo { get; set; }

        /// <summary>
        /// Gets or sets the MFA result.
        /// </summary>
        /// <value>
        /// The MFA result.
        /// </value>
        [DataMember(IsRequired = false)]
        public MfaAuthStateEnum MfaAuthState { get; set; }

        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        [DataMember(IsRequired = false)]
        public ResultCode ResultCode { get; set; }
    }
}
