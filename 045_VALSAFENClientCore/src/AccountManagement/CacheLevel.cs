/*
 * Byte-backed cache modes; Account starts each new instance at Intelligent.
 */
namespace VALSAFEN.Client.Core.AccountManagement
{
    public enum CacheLevel : byte
    {
        Intelligent,
        Always,
        Never
    }
}
