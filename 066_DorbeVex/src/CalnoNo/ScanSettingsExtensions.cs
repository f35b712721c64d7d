using System;
using System.Collections.Generic;
using System.IO;

using DorbeVex.Library.FileSystem.SmartScanner;

namespace CalnoNo
{
	/// <summary>
	/// The two calls CalnoNo's media scan makes on the scanner's ScanSettings that the class does not
	/// hold: the excluded folders given as a list, and the drives a scan covers (the fixed, ready drives
	/// of the machine).
	/// </summary>
	public static class ScanSettingsExtensions
	{
		public static void ExcludeDirectory(this ScanSettings settings, params string[] paths)
		{
			settings.Exclude(paths);
		}

		public static Drive[] GetDrives(this ScanSettings settings)
		{
			List<Drive> drives = new List<Drive>();
			foreach (DriveInfo info in DriveInfo.GetDrives())
				if (info.DriveType == DriveType.Fixed && info.IsReady)
					drives.Add(new Drive(info.Name));
			return drives.ToArray();
		}
	}
}
