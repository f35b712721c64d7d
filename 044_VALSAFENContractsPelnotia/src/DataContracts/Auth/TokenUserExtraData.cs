using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Auth
{
    /// <summary>
    /// TokenUserExtraData
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "datavault.example")]
    public class TokenUserExtraData
    {
        /// <summary>
        /// Gets or sets the entity id.
        /// </summary>
        /// <value>
        /// The entity id.
        /// </value>
        [DataMember]
        public int EntityId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow mfa pd exception]. Default value is false
        /// </summary>
        /// <value>
        ///   <c>true</c> if [allow mfa pd exception]; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool AllowMfaPdException { get; set; }

        /// <summary>
        /// Gets or sets if TOTP PD exception is allowed or not.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [allow mfa pd exception]; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool AllowTotpPdException { get; set; }

    }
}
