using System;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Pelnotia.UserAccount;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Auth
{
    /// <summary>
    /// Contains information to acess the server
    /// </summary>
    [DataContract(Namespace = "datavault.example")]
    public class AuthorizationResult
    {
        /// <summary>
        /// Gets or sets the token.
        /// </summary>
        /// <value>
        /// The token.
        /// </value>
        [DataMember(IsRequired = false)]
        public string Token { get; set; }

        /// <summary>
        /// Gets or sets the expires at.
        /// </summary>
        /// <value>
        /// The expires at.
        /// </value>
        [DataMember(IsRequired = false)]
        public DateTime ExpiresAt { get; set; }

        /// <summary>
        /// Gets or sets the user account status.
        /// </summary>
        /// <value>
        /// The user account status.
        /// </value>
        [DataMember(IsRequired = false)]
        public UserAccountStatus? UserAccountStatus { get; set; }

        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        [DataMember(IsRequired = false)]
        public ResultCode ResultCode { get; set; }

        /// <summary>
        /// Gets or sets the result code extended.
        /// </summary>
        /// <value>
        /// The result code extended.
        /// </value>
        [DataMember(IsRequired = false)]
        public ResultCode ResultCodeExtended { get; set; }

        /// <summary>
        /// Gets or sets the result code off the extended.
        /// </summary>
        /// <value>
        /// The result code Ext. message.
        /// </value>
        [DataMember(IsRequired = false)]
        public string ResultCodeMessage { get; set; }
    }
}
