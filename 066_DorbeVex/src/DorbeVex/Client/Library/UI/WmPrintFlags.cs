/*
 * Win32 WM_PRINT drawing options as single-bit values, meant to be combined with bitwise OR.
 */
namespace DorbeVex.Client.Library.UI {

    public enum WmPrintFlags : int {
        PRF_CHECKVISIBLE = 0x00000001,
        PRF_NONCLIENT = 0x00000002,
        PRF_CLIENT = 0x00000004,
        PRF_ERASEBKGND = 0x00000008,
        PRF_CHILDREN = 0x00000010,
        PRF_OWNED = 0x00000020,
    }
}
