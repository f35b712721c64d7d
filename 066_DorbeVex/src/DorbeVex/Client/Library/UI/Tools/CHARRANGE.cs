/*
 * Interop struct with sequential layout for a character range from cpMin to cpMax.
 */
using System.Runtime.InteropServices;

namespace DorbeVex.Client.Library.UI.Tools;

[StructLayout(LayoutKind.Sequential)]
public struct CHARRANGE
{
	public int cpMin;

	public int cpMax;
}
