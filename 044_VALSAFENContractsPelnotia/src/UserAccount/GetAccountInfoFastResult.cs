using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
    /// <summary>
    /// Represents result of the MethodBC.GetAccountInfoFast request 
    /// </summary>
    [DataContract(Namespace = "datavault.example")]
    public class GetAccountInfoFastResult
    {
        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        [DataMember]
        public GetAccountInfoResultEnum Result { get; set; }

        /// <summary>
        /// Gets or sets the account info.
        /// </summary>
        /// <value>
        /// The account info.
        /// </value>
        [DataMember]
        public AccountInfoFast AccountInfo { get; set; }
    }
}
