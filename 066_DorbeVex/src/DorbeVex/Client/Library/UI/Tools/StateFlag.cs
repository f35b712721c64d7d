/*
 * Tree-view item state bits. TVIS_STATEIMAGEMASK, 0xF000, covers the state-image index.
 */
namespace DorbeVex.Client.Library.UI.Tools;

public enum StateFlag : uint
{
	TVIS_STATEIMAGEMASK = 61440u,
	TVIS_BOLD = 16u
}
