/*
 * Protects a byte array and turns protected bytes back into the original data.
 */
namespace VALSAFEN.Client.Core.Settings
{
    public interface IDataProtector
    {
        byte[] Protect(byte[] userData);
        byte[] Unprotect(byte[] protectedData);
    }
}
