/*
 * Interop struct laid out like Win32 FORMATRANGE for rich edit formatting: a rendering and a
 * target device context, the render and page rectangles, and a character range.
 */
using DorbeVex.Client.Library.UI.Tools;

namespace DorbeVex.Client.Library.UI
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Sequential layout means the field order must match the native struct.
    /// </summary>
    [StructLayout( LayoutKind.Sequential )]
    public struct FORMATRANGE
    {
        public nint hdc;
        public nint hdcTarget;
        public RECT rc;
        public RECT rcPage;
        public CHARRANGE chrg;
    }
}
