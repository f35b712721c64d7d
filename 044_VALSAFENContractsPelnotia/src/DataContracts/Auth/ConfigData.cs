using System.Runtime.Serialization;
using VALSAFEN.Contracts.Pelnotia.UserAccount;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Auth
{
    /// <summary>
    /// Config data
    /// </summary>
    [System.Serializable]
    [DataContract(Namespace = "datavault.example")]
    public class ConfigData
    {
        /// <summary>
        /// Gets or sets the user account status.
        /// </summary>
        /// <value>
        /// The user account status.
        /// </value>
        [DataMember(IsRequired = false)]
        public UserAccountStatus? UserAccountStatus { get; set; }

        /// <summary>
        /// Gets or sets the is MFA enabled.
        /// </summary>
        /// <value>
        /// The is MFA enabled.
        /// </value>
        [DataMember(IsRequired = false)]
        public bool? IsMfaEnabled { get; set; }

        /// <summary>
        /// Gets or sets the allow mfa pd exception.
        /// </summary>
        /// <value>
        /// The allow mfa pd exception.
        /// </value>
        [DataMember(IsRequired = false)]
        public bool? AllowMfaPdException { get; set; }

        /// <summary>
        /// Must be non-null together with its TokenUserExtraData for
        /// AuthenticationTokenInfo.IsValid to pass.
        /// </summary>
        [DataMember(IsRequired = false)]
        public ConfigDataForMfa ConfigDataForMfa { get; set; }
        
        /// <summary>
        /// Gets or sets the has mfa totp pd exception.
        /// </summary>
        /// <value>
        /// The mfa totp pd exception.
        /// </value>
        [DataMember(IsRequired = false)]
        public bool? AllowMfaTotpPdException { get; set; }

    }
}
