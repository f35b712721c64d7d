/*
 * Each value is the two-bit level field that Bch.FormatInfo encodes.
 */
namespace Integration.QrCode
{
    public enum QrEcLevel
    {
        L = 1,
        M = 0,
        Q = 3,
        H = 2
    }
}
