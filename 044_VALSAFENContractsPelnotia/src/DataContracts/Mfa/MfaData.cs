/*
 * Multi-factor details sent with other requests: a flag to skip checks, a device id, a PIN and an
 * authorization duration. It also holds executor and effective authentication tokens, client and
 * server IP strings and an optional authenticator app.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Auth;
// ReSharper disable InconsistentNaming

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa
{
    [DataContract(Namespace = "dorbevex.com")]
    public class MfaData
    {
        [DataMember]
        public bool SuppressMfaChecks { get; set; }

        /// <summary>
        /// A Guid here, while BaseMfaRequest carries the device id as a string.
        /// </summary>
        [DataMember(IsRequired = false)]
        public Guid DeviceId { get; set; }

        [DataMember(IsRequired = false)]
        public string Pin { get; set; }

        [DataMember(IsRequired = false)]
        public DeviceAuthDuration DeviceAuthDuration { get; set; }

        [DataMember(IsRequired = false)]
        public string ExecutorAuthenticationToken { get; set; }

        [DataMember(IsRequired = false)]
        public string EffectiveAuthenticationToken { get; set; }

        [DataMember(IsRequired = false)]
        public string IpProvidedByClient { get; set; }

        [DataMember(IsRequired = false)]
        public string IpDetectedByServer { get; set; }

        /// <summary>
        /// Nullable enum, so an absent app stays null rather than taking the enum's zero value.
        /// </summary>
        [DataMember(IsRequired = false)]
        public AuthApps? AuthApp { get; set; }
    }
}
