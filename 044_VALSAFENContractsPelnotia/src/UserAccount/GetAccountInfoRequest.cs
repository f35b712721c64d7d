using System.Runtime.Serialization;
using VALSAFEN.Contracts.Pelnotia.ClientApplication;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;

namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
    /// <summary>
    /// Contains input parameters for MethodBC.GetAccountInfo request
    /// </summary>
    [DataContract(Namespace = "datavault.example")]
    public class GetAccountInfoRequest
    {
        /// <summary>
        /// Gets or sets the user name.
        /// </summary>
        /// <value>
        /// The user name.
        /// </value>
        [DataMember(IsRequired = true)]
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>
        /// The password.
        /// </value>
        [DataMember(IsRequired = true)]
        public string Password { get; set; }

        /// <summary>
		/// Gets or sets the client info.
		/// </summary>
		/// <value>
		/// The client info.
		/// </value>
		[DataMember(IsRequired = false)]
        public ClientInfo ClientInfo { get; set; }

        /// <summary>
        /// Gets or sets the authentication token.
        /// </summary>
        /// <value>
        /// The authentication token.
        /// </value>
        [DataMember]
        public string AuthenticationToken { get; set; }

        /// <summary>
        /// Gets or sets the MFA data.
        /// </summary>
        /// <value>
        /// The MFA data.
        /// </value>
        [DataMember]
        public MfaData MfaData { get; set; }
    }
}
