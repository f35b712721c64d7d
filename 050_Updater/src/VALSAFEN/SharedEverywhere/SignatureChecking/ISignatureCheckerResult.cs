/*
 * Read-only certificate details from a signature check, with validity dates exposed as strings.
 */
namespace VALSAFEN.SharedEverywhere.SignatureChecking
{
    public interface ISignatureCheckerResult
    {
        string PublisherInformation { get; }
        string ValidFrom { get; }
        string ValidTo { get; }

        string Issuer { get; }

        string Subject { get; }
    }
}
