/*
 * Describes one folder in the recovery folder tree: its system name, its path with trailing
 * separators removed, its numeric id and its parent id. It also builds a lookup key from system
 * name and path, plus the key of the parent folder, which the directory cache uses to link
 * folders.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Alphaleonis.Win32.Filesystem;
using VALSAFEN.Client.Core.Engines.Domain;
using DataUnitPath = DorbeVex.Client.Library.Core.DataUnitPath;
using VALSAFEN.Client.Core.Tools;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
	[DebuggerDisplay("Id:{Id}, PId: {ParentId}, FolderPath: {FolderPath}")]
	public class RecoveryDirectoryInfo
	{
		private static readonly char DirectorySeparator = Path.DirectorySeparatorChar;
		private readonly bool _isRoot;

		public RecoveryDirectoryInfo(string sysName, string folderPath, long id, long parentId = -1)
		{
			SysName = sysName;
			FolderPath = folderPath.TrimEnd(DirectorySeparator);
			Id = id;
			// A folder counts as a root when its path is empty, holds no DataUnitPath separator,
			// or is rooted and at most three characters long. A root given no parent id gets
			// parent 0 instead of -1.
			_isRoot = FolderPath.IsNullOrEmpty() || !FolderPath.Contains(DataUnitPath.SeparatorChar) || Path.IsPathRooted(FolderPath) && FolderPath.Length <= 3; // двоеточие
			if (_isRoot && parentId == -1)
				parentId = 0;
			ParentId = parentId;
		}

		public string FolderPath { get; }
		public long Id { get; }
		public long ParentId { get; set; }
		public string SysName { get; }
		public string Key => RecoveryRecord.GenerateFolderKey(SysName, FolderPath);
		public string ParentKey => IsRoot ? null : RecoveryRecord.GenerateFolderKey(SysName, XPath.GetDirectoryName(FolderPath)).TrimEnd(DirectorySeparator);
		public bool IsRoot => _isRoot;
		public System.TimeSpan LastRequest { get; set; }
	}
}
