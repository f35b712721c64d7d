using System;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;

#pragma warning disable 1591

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Auth
{
    /// <summary>
    /// Input data
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "datavault.example")]
    public class InputData
    {
        /// <summary>
        /// Gets or sets the executor user.
        /// </summary>
        /// <value>
        /// The executor user.
        /// </value>
        [DataMember(IsRequired = false)]
        public UserNameAndType ExecutorUser { get; set; }

        /// <summary>
        /// Gets or sets the effective user.
        /// </summary>
        /// <value>
        /// The effective user.
        /// </value>
        [DataMember(IsRequired = false)]
        public UserNameAndType EffectiveUser { get; set; }

        /// <summary>
        /// Gets or sets the device id.
        /// </summary>
        /// <value>
        /// The device id.
        /// </value>
        [DataMember(IsRequired = false)]
        public Guid DeviceId { get; set; }

	    /// <summary>
	    /// Gets or sets the device authentication duration.
	    /// </summary>
	    /// <value>
	    /// The device authentication duration.
	    /// </value>
	    [DataMember(IsRequired = false)]
	    public DeviceAuthDuration DeviceAuthDuration { get; set; }

        /// <summary>
        /// Gets or sets the name of the server.
        /// </summary>
        /// <value>
        /// The name of the server.
        /// </value>
        [DataMember(IsRequired = false)]
        public string ServerName { get; set; }
    }
}
