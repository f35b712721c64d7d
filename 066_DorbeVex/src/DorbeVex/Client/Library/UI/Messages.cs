/*
 * Tree view message ids offset from TV_FIRST; for example TVM_SETITEMW is 0x1100 + 63 = 0x113F.
 */
namespace DorbeVex.Client.Library.UI
{
    public enum Messages : uint
    {
        TV_FIRST = 0x1100,
        TVM_SETIMAGELIST = TV_FIRST + 9,
        TVM_GETNEXTITEM = TV_FIRST + 10,
        TVM_HITTEST = TV_FIRST + 17,
        TVM_SETITEMW = TV_FIRST + 63
    }
}
