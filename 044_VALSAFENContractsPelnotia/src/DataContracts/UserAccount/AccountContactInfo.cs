using System.Runtime.Serialization;
using System.Xml.Serialization;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount
{
    /// <summary>
    /// Contains contact and MFA data stored in account description for specific user.
    /// </summary>
    [DataContract(Namespace = "datavault.example")]
    public class AccountContactInfo
    {
        /// <summary>
        /// Gets or sets the mfa required.
        /// </summary>
        /// <value>
        /// The mfa required.
        /// </value>
        [DataMember]
        public bool IsMfaRequired { get; set; }

        /// <summary>
        /// Gets or sets the mfa service URL.
        /// </summary>
        /// <value>
        /// The mfa service URL.
        /// </value>
        [XmlIgnore]
        public string MfaServiceUrl { get; set; }

        /// <summary>
        /// Gets or sets the mfa pin transport.
        /// </summary>
        /// <value>
        /// The mfa pin transport.
        /// </value>
        [DataMember]
        public PinTransport MfaPinTransport { get; set; }
        
        /// <summary>
        /// Gets or sets the phone number.
        /// </summary>
        /// <value>
        /// The phone number.
        /// </value>
        [DataMember]
        public string PhoneNumber { get; set; }

        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        /// <value>
        /// The email.
        /// </value>
        [DataMember]
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow mfa pd exception].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [allow mfa pd exception]; otherwise, <c>false</c>.
        /// </value>
        [DataMember(IsRequired = false)]
        public bool AllowMfaPdException { get; set; }

        /// <summary>
        /// Gets or sets the entity id.
        /// </summary>
        /// <value>
        /// The entity id.
        /// </value>
        [DataMember(IsRequired = false)]
        public int EntityId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is entity administrator.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is entity administrator; otherwise, <c>false</c>.
        /// </value>
        [DataMember(IsRequired = false)]
        public bool IsEntityAdmin { get; set; }

        /// <summary>
		/// Gets or sets the User's Totp KEY.
		/// </summary>
		/// <value>
		/// The Totp secret key.
		/// </value>
        [DataMember(IsRequired = false)]
        public string TotpSecretEncrypted { get; set; }
    }
}
