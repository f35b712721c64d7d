/*
 * WM_PRINT option bits that can be combined, because the enum is marked Flags.
 */
using System;

namespace DorbeVex.Client.Library.UI.Tools;

[Flags]
public enum WmPrintFlags
{
	PRF_CHECKVISIBLE = 1,
	PRF_NONCLIENT = 2,
	PRF_CLIENT = 4,
	PRF_ERASEBKGND = 8,
	PRF_CHILDREN = 0x10,
	PRF_OWNED = 0x20
}
