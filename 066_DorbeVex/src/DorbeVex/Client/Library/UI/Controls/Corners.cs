/*
 * Flag set of rounded corners, where All equals 0xF, all four corner bits together.
 */
using System;

namespace DorbeVex.Client.Library.UI.Controls;

[Flags]
public enum Corners
{
	None = 0,
	TopLeft = 1,
	TopRight = 2,
	BottomLeft = 4,
	BottomRight = 8,
	All = 0xF
}
