/*
 * Tree view hit-test result flags.
 */
namespace DorbeVex.Client.Library.UI
{
    public enum TVHit
    {
        NoWhere = 1,
        OnItemIcon = 2,
        OnItemLabel = 4,
        OnItemIndent = 8,
        OnItemButton = 16,

        OnItemRight = 32,
        OnItemStateIcon = 64,

        /// <summary>
        /// Combines icon, label and state icon: 2 | 4 | 64 = 70.
        /// </summary>
        OnItem = ( OnItemIcon | OnItemLabel | OnItemStateIcon ),

        Above = 256,
        Below = 512,
        ToRight = 1024,
        ToLeft = 2048
    }
}
