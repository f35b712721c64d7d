using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace DorbeVex.Client.Library.UI.Tools
{
	public static class EnvironmentUtils
	{
		[return: MarshalAs(UnmanagedType.Bool)]
		[DllImport("shell32.dll", EntryPoint = "SHGetSpecialFolderPath")]
		private static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner, [Out] StringBuilder path, int folder, bool create);

		/// <summary>
		/// Returns the path with a trailing backslash so callers can append a file name directly.
		/// </summary>
		public static string GetAllUsersStartupFolder()
		{
			// Capacity 260 matches the classic MAX_PATH buffer the shell call writes into.
			StringBuilder stringBuilder = new StringBuilder(260);
			// The boolean result is ignored, so on failure the string is just a backslash.
			EnvironmentUtils.SHGetSpecialFolderPath(IntPtr.Zero, stringBuilder, 22, false);
			stringBuilder.Append('\\');
			return stringBuilder.ToString();
		}
	}
}
