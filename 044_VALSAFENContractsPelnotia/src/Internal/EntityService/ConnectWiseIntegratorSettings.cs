/*
 * Serializable ConnectWise integrator settings: site and company, a user name and password, a
 * public and private key pair, and the authentication type. It also holds a default CwTicketFileld
 * plus a list of overriding entries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class ConnectWiseIntegratorSettings
    {
        [DataMember]
        public int IntegratorEntityId { get; set; }

        [DataMember]
        public string Site { get; set; }

        [DataMember]
        public string Company { get; set; }

        [DataMember]
        public string IntegratorUsername { get; set; }

        [DataMember]
        public string IntegratorPassword { get; set; }

        [DataMember]
        public string ImpersonatingMemberIdentifier { get; set; }

        /// <summary>
        /// Both credential pairs travel side by side in the same contract together with this
        /// AuthenticationType value.
        /// </summary>
        [DataMember]
        public ConnectWiseAuthenticationType AuthenticationType { get; set; }

        [DataMember]
        public string IntegratorPublicKey { get; set; }

        [DataMember]
        public string IntegratorPrivateKey { get; set; }

        [DataMember]
        public CwTicketFileld DefaultTicketFileld { get; set; }

        [DataMember]
        public List<CwTicketFileld> OverriddenTicketFilelds { get; set; }
    }
}
