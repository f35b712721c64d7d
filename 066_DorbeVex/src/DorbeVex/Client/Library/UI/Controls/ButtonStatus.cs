/*
 * Button visual states numbered from 1, so a zero value names no state.
 */
namespace DorbeVex.Client.Library.UI.Controls;

public enum ButtonStatus
{
	Normal = 1,
	Hot,
	Pressed,
	Disabled,
	Focused
}
