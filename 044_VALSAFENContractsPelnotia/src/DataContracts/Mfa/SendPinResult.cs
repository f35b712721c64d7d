/*
 * Reply to a send-PIN request: the method result, the transport and the masked destination. The
 * member is named PinMaskedDestination, so its element name differs from MaskedPinDestination in
 * RequestPinResult.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa
{
    [DataContract]
    public class SendPinResult : IMethodResultKeeperStrict
    {
        [DataMember]
        public MethodResult Result { get; set; }

        [DataMember]
        public PinTransport PinTransport { get; set; }

        [DataMember]
        public string PinMaskedDestination { get; set; }
    }
}
