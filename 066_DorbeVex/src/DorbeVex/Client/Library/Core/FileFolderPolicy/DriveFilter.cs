/*
 * Tells whether a path's root matches a drive on this machine. The drive list is read once at
 * construction, so drives attached later never match; names compare case-insensitively, e.g. root
 * "c:\" matches drive "C:\".
 */
using System;
using System.Linq;
using Alphaleonis.Win32.Filesystem;
using Path = System.IO.Path;

namespace DorbeVex.Client.Library.Core.FileFolderPolicy
{
	internal sealed class DriveFilter
	{		
		private readonly Alphaleonis.Win32.Filesystem.DriveInfo[] _drives;

		public DriveFilter()
		{
			_drives = DriveInfo.GetDrives();
		}

		public bool IsDriveEnabled(string filePath)
		{
			var fileDrive = Alphaleonis.Win32.Filesystem.Path.GetPathRoot(filePath);
			return _drives.Any(c => c.Name.Equals(fileDrive, StringComparison.OrdinalIgnoreCase));
		}
	}
}
