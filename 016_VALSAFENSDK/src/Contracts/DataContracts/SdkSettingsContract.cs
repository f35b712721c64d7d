/*
 * Three boolean SDK switches, returned inside GetApplicationSettingsResponse, named for forced
 * request types and an external library communicator.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts
{
    [DataContract]
    public class SdkSettingsContract
    {
        [DataMember]
        public bool ForceIsBackupAllowedRequest { get; set; }

        [DataMember]
        public bool ForceIsFileInfectedRequest { get; set; }

        [DataMember]
        public bool ForceUseExternalLibraryCommunicator { get; set; }
    }
}
