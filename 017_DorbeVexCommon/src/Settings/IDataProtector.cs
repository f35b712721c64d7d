/*
 * Contract for protecting a byte array and reversing that protection with Unprotect.
 */
namespace DorbeVex.Common.Settings
{
    public interface IDataProtector
    {
        byte[] Protect(byte[] userData);
        byte[] Unprotect(byte[] protectedData);
    }
}
