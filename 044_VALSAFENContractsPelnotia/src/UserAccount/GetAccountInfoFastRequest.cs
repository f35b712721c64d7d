using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
    /// <summary>
    /// Contains input parameters for MethodBC.GetAccountInfoFast request
    /// </summary>
    [DataContract(Namespace = "datavault.example")]
    public class GetAccountInfoFastRequest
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
