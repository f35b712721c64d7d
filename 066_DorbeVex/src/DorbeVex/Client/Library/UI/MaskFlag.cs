/*
 * Tree view item mask bits that mark the handle and state fields of a TVITEM as valid.
 */
namespace DorbeVex.Client.Library.UI
{
    public enum MaskFlag : uint
    {
        TVIF_HANDLE = 0x10,
        TVIF_STATE = 0x8
    }
}
