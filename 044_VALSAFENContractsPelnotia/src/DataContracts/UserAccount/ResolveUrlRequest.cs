using System.Runtime.Serialization;
using VALSAFEN.Contracts.Pelnotia.ClientApplication;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount
{
    /// <summary>
    /// Represents input for <seealso cref="MethodBC.ResolveUrl"/> method.
    /// </summary>
    [DataContract(Namespace = "datavault.example")]
    public class ResolveUrlRequest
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
        /// Gets or sets the name of the system.
        /// </summary>
        /// <value>
        /// The name of the system.
        /// </value>
        [DataMember(IsRequired = false)]
        public string SystemName { get; set; }
        /// <summary>
        /// Gets or sets the type of the page URL.
        /// </summary>
        /// <value>
        /// The type of the page URL.
        /// </value>
        [DataMember]
        public PageUrlType PageUrlType { get; set; }

    }
}
