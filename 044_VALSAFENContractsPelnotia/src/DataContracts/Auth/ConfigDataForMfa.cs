using System;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;
using VALSAFEN.SharedEverywhere.Exstensions;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Auth
{
    /// <summary>
    /// ConfigDataForMfa
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "datavault.example")]
    public class ConfigDataForMfa
    {
        /// <summary>
        /// Gets or sets the MFA service URL.
        /// </summary>
        /// <value>
        /// The MFA service URL.
        /// </value>
        [DataMember(IsRequired = false)]
        public string MfaServiceUrl { get; set; }

        /// <summary>
        /// Gets or sets the phone number for MFA.
        /// </summary>
        /// <value>
        /// The phone number for MFA.
        /// </value>
        [DataMember(IsRequired = false)]
        public string PhoneNumberForMfa { get; set; }

        /// <summary>
        /// Gets or sets the email for MFA.
        /// </summary>
        /// <value>
        /// The email for MFA.
        /// </value>
        [DataMember(IsRequired = false)]
        public string EmailForMfa { get; set; }

        /// <summary>
        /// Gets or sets the PIN transport for MFA.
        /// </summary>
        /// <value>
        /// The PIN transport for MFA.
        /// </value>
        [DataMember(IsRequired = false)]
        public PinTransport PinTransportForMfa { get; set; }

        /// <summary>
        /// Gets or sets the token user extra data.
        /// </summary>
        /// <value>
        /// The token user extra data.
        /// </value>
        [DataMember(IsRequired = false)]
        public TokenUserExtraData TokenUserExtraData { get; set; }

        /// <summary>
        /// Gets or sets the TimeBasedOneTimePasswordKey KEY.
        /// </summary>
        /// <value>
        /// The TimeBasedOneTimePasswordKey secret key.
        /// </value>
        [DataMember(IsRequired = false)]
        public string TotpSecretEncryptedForMfa { get; set; }

    }
}
