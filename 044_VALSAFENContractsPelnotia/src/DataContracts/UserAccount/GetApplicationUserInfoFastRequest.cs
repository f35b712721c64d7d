using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount
{
    /// <summary>
    /// Contains input parameters for MethodBC.GetApplicationUserInfoFast request
    /// </summary>
    [DataContract(Namespace = "datavault.example")]
    public class GetApplicationUserInfoFastRequest
    {
        /// <summary>
        /// Gets or sets the authentication token.
        /// </summary>
        /// <value>
        /// The authentication token.
        /// </value>
        [DataMember(IsRequired = true)]
        public string AuthenticationToken { get; set; }
    }
}
