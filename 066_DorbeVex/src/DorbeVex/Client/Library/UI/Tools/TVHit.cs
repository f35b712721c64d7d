/*
 * Tree-view hit-test flags. OnItem, 0x46, combines OnItemIcon (2), OnItemLabel (4) and
 * OnItemStateIcon (0x40).
 */
using System;

namespace DorbeVex.Client.Library.UI.Tools;

[Flags]
public enum TVHit
{
	NoWhere = 1,
	OnItemIcon = 2,
	OnItemLabel = 4,
	OnItemIndent = 8,
	OnItemButton = 0x10,
	OnItemRight = 0x20,
	OnItemStateIcon = 0x40,
	OnItem = 0x46,
	Above = 0x100,
	Below = 0x200,
	ToRight = 0x400,
	ToLeft = 0x800
}
