using System;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Auth
{
    /// <summary>
    /// Output data for Authenticate request
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "datavault.example")]
    public class AuthenticateResult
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
		/// Gets or sets the MFA state.
		/// </summary>
		/// <value>
		/// The MFA result.
		/// </value>
        [DataMember(IsRequired = false)]
        public MfaAuthStateEnum MfaAuthState { get; set; }
    }
}
