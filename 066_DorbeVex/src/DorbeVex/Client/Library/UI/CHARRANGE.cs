/*
 * Sequential-layout interop struct for a Win32 character range, given by start and end positions.
 */
namespace DorbeVex.Client.Library.UI
{
    using System.Runtime.InteropServices;

    [StructLayout( LayoutKind.Sequential )]
    public struct CHARRANGE
    {
        public int cpMin;
        public int cpMax;
    }
}
