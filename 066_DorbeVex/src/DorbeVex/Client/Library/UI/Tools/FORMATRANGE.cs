/*
 * Interop struct with sequential layout that joins two device contexts, render and page RECTs, and
 * a CHARRANGE.
 */
using System.Runtime.InteropServices;

namespace DorbeVex.Client.Library.UI.Tools;

[StructLayout(LayoutKind.Sequential)]
public struct FORMATRANGE
{
	public nint hdc;

	public nint hdcTarget;

	public RECT rc;

	public RECT rcPage;

	public CHARRANGE chrg;
}
