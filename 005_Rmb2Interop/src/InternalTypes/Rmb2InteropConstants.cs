/*
 * Fixed values for the interop layer: a NUL SplitChar, 1024 and three tries.
 */
namespace Rmb2.Interop.InternalTypes
{
    internal static class Rmb2InteropConstants
    {
        internal const char SplitChar = '\0';
        internal const uint CommonTestSize = 1024;
        internal const int MaxTryCount = 3;
    }
}
