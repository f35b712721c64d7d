/*
 * Reply to a PIN request: the method result, the multi-factor state, and the masked destination
 * and transport, the same two values RequestPinInfo holds.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa
{
    [DataContract]
    public class RequestPinResult : IMethodResultKeeperStrict
    {
        [DataMember]
        public MethodResult Result { get; set; }

        [DataMember]
        public MfaAuthStateEnum MfaResult { get; set; }

        [DataMember]
        public string MaskedPinDestination { get; set; }

        [DataMember]
        public PinTransport PinTransport { get; set; }
    }
}
