/*
 * Interop struct for a tree view item, whose mask marks which fields are valid.
 */
namespace DorbeVex.Client.Library.UI
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Pack 8 and CharSet.Auto control how the marshaller lays the struct out, so the fields must
    /// keep their native order.
    /// </summary>
    [StructLayout( LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Auto )]
    public struct TVITEM
    {
        public MaskFlag mask;
        public nint hItem;
        public StateFlag State;
        public StateFlag StateMask;
        /// <summary>
        /// The text is passed as a pointer, with the buffer length given in cchTextMax.
        /// </summary>
        public nint pszText;
        public int cchTextMax;
        public int iImage;
        public int iSelectedImage;
        public int cChildren;
        public nint lParam;
    }
}
