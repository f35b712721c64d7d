using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount
{
    /// <summary>
    /// Represents result of the <seealso cref="MethodBC.ResolveUrl"/> method.
    /// </summary>
    [DataContract(Namespace = "datavault.example")]
    public class ResolveUrlResult : ResponseBase, IMethodResultKeeperStrict
    {
        /// <summary>
        /// Gets or sets the URL.
        /// </summary>
        /// <value>
        /// The URL.
        /// </value>
        [DataMember]
        public string Url { get; set; }
    }
}
