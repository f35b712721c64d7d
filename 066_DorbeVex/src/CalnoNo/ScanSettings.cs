using System;
using System.Collections.Generic;
using System.IO;

namespace CalnoNo
{
	/// <summary>
	/// What a media scan covers: the fixed, ready drives of the machine, without the excluded
	/// folders (and what lies under them).
	/// </summary>
	public class ScanSettings
	{
		readonly List<string> excluded = new List<string>();

		public void ExcludeDirectory(params string[] paths)
		{
			foreach (string path in paths)
				excluded.Add(path.TrimEnd('\\'));
		}

		public bool IsExcluded(string path)
		{
			path = path.TrimEnd('\\');
			foreach (string folder in excluded)
				if (string.Equals(path, folder, StringComparison.OrdinalIgnoreCase)
				    || path.StartsWith(folder + "\\", StringComparison.OrdinalIgnoreCase))
					return true;
			return false;
		}

		public Drive[] GetDrives()
		{
			List<Drive> drives = new List<Drive>();
			foreach (DriveInfo info in DriveInfo.GetDrives())
				if (info.DriveType == DriveType.Fixed && info.IsReady)
					drives.Add(new Drive(info.Name));
			return drives.ToArray();
		}
	}
}
