/*
 * Masked PIN destination and transport, with no data-contract attributes.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa
{
    public class RequestPinInfo
    {
        public string MaskedPinDestination { get; set; }
        public PinTransport PinTransport { get; set; }
    }
}
