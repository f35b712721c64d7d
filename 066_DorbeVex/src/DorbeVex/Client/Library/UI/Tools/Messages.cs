/*
 * Tree-view message codes counted from TV_FIRST, 0x1100. For example, TVM_HITTEST is 4352 + 17 =
 * 4369.
 */
namespace DorbeVex.Client.Library.UI.Tools;

public enum Messages : uint
{
	TV_FIRST = 4352u,
	TVM_HITTEST = 4369u,
	TVM_SETITEMW = 4415u,
	TVM_SETIMAGELIST = 4361u,
	TVM_GETNEXTITEM = 4362u
}
