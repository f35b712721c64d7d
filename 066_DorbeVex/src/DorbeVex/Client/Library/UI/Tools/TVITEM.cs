/*
 * Interop tree-view item struct whose mask selects the fields the control reads. For example,
 * TVIF_STATE with TVIF_HANDLE means State and StateMask apply to hItem.
 */
using System.Runtime.InteropServices;

namespace DorbeVex.Client.Library.UI.Tools;

[StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Auto)]
public struct TVITEM
{
	public MaskFlag mask;

	public nint hItem;

	public StateFlag State;

	public StateFlag StateMask;

	public nint pszText;

	public int cchTextMax;

	public int iImage;

	public int iSelectedImage;

	public int cChildren;

	public nint lParam;
}
