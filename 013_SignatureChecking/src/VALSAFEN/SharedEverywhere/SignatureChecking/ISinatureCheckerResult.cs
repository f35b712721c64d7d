/*
 * Defines a read-only contract exposing a signature check's results as five strings.
 */
namespace VALSAFEN.SharedEverywhere.SignatureChecking
{
    public interface ISinatureCheckerResult
    {
        string PublisherInformation { get; }
        /// <summary>
        /// Validity bounds are plain strings, not parsed dates.
        /// </summary>
        string ValidFrom { get; }
        string ValidTo { get; }
        string Issuer { get; }
        string Subject { get; }
    }
}
