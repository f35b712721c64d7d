/*
 * Adds WixSharp helpers. ToId wraps a string in an Id. FindFiles walks a Dir tree breadth-first
 * with a queue and collects, in visiting order, every File whose name part equals the given name
 * ignoring case; it returns an empty list when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using VALSAFEN.Installer.WixSharp.Tools;
using WixSharp;
using Action = WixSharp.Action;
using File = WixSharp.File;
using Path = System.IO.Path;

namespace VALSAFEN.Installer.WixSharp
{
	public static class WixExt
	{
		public static Id ToId(this string id)
		{
			return new Id(id);
		}

		public static IEnumerable<File> FindFiles(this Dir dir, string fileName)
		{
			List<File> list = new List<File>();
			Queue<Dir> queue = new Queue<Dir>();
			queue.Enqueue(dir);
			while (queue.Any())
			{
				var subDir = queue.Dequeue();
				foreach (var file in subDir.Files)
				{
					// Path.GetFileName strips any folder part of file.Name, so bin\App.exe matches
					// app.exe.
					if (Path.GetFileName(file.Name).CompareTo(fileName, StringComparison.OrdinalIgnoreCase) == 0)
					{
						list.Add(file);
					}
				}
				foreach (var sdir in subDir.Dirs)
				{
					queue.Enqueue(sdir);
				}
			}
			return list;
		}
	}
}
