/*
 * MAX_PATH is 260, the character width of the fixed path buffers.
 */
namespace Rmb2.Interop.InternalTypes
{
    internal static class Rmb2CoreDefinedConstants
    {
        internal const int MAX_PATH = 260;
    }
}
