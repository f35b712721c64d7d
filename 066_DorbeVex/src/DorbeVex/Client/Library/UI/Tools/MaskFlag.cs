/*
 * TVITEM mask bits: TVIF_STATE marks the state fields as valid, and TVIF_HANDLE marks hItem as
 * valid.
 */
namespace DorbeVex.Client.Library.UI.Tools;

public enum MaskFlag : uint
{
	TVIF_STATE = 8u,
	TVIF_HANDLE = 0x10u
}
