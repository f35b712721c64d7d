/*
 * Tree view item state bits: bold, and the mask for the state image.
 */
namespace DorbeVex.Client.Library.UI
{
    public enum StateFlag : uint
    {
        TVIS_BOLD = 0x10,
        TVIS_STATEIMAGEMASK = 0xF000
    }
}
