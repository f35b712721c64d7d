/*
 * Treats a SecurityStatus as an error when its unsigned value exceeds 0x80000000.
 */
namespace Jalderia.Common.Security.SSPI
{
    public static class SecurityStatusExtensions
    {
        public static bool IsError(this SecurityStatus status)
        {
            return ((uint) status) > (uint) 0x80000000L;
        }
    }
}
