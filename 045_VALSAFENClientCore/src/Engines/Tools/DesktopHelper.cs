/*
 * Gets the all-users desktop folder through the shell folder API, using a 260-character buffer,
 * and the all-users Start menu programs folder through Environment.GetFolderPath.
 */
namespace VALSAFEN.Client.Core.Engines.Tools
{
	using System;
	using System.Text;

	using DorbeVex.Client.Library.Pinvoke;

	public static class DesktopHelper
	{
		public static string GetAllUsersDesktopFolderPath()
		{
			var path = new StringBuilder(260);
			// 25 is "CSIDL_COMMON_DESKTOPDIRECTORY"
			Win32Api.SHGetFolderPath(IntPtr.Zero, 25, IntPtr.Zero, 0, path);
			var desktopFolderPath = path.ToString();

			return desktopFolderPath;
		}

		public static string GetAllUsersStartMenuProgramsFolderPath()
		{
			return Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms);
		}
	}
}
