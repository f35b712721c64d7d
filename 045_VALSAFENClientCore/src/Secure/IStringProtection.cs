/*
 * Protects a string and unprotects its cipher text, each with an optional entropy string.
 */
namespace VALSAFEN.Client.Core.Secure
{
    public interface IStringProtection
    {
        string Protect(string text, string entropy = null);
        string Unprotect(string cipher, string entropy = null);
    }
}
