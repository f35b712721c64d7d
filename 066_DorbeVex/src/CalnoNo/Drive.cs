using System;
using System.Collections.Generic;

using CalnoNo.Domain;
using DorbeVex.Common;
using DorbeVex.Library.FileSystem.SmartScanner;

namespace CalnoNo
{
	/// <summary>
	/// A disk being scanned: the tree of matching files under its root directory (named as the
	/// drive, "C:").
	/// </summary>
	public class Drive
	{
		readonly Node rootDirectory;

		public Drive(string name)
		{
			Guard.AgainstNull(name, "name");
			rootDirectory = new Domain.Directory(name.TrimEnd('\\'));
		}

		public Node RootDirectory { get { return rootDirectory; } }

		public Node NewFile(string name) { return new Domain.File(name); }

		public Node NewDirectory(string name) { return new Domain.Directory(name); }

		/// <summary>
		/// Fills the tree with the files that any of the filters matches.
		/// </summary>
		public void Scan(ScanSettings settings, IEnumerable<MediaFilter> filters)
		{
			new DefaultScanMethod().Scan(settings, this, filters);
		}

		/// <summary>
		/// The node at a full path ("C:\dir\file") on this drive, or null.
		/// </summary>
		public Node Find(string path)
		{
			string[] parts = path.TrimEnd('\\').Split(Domain.Path.Separator);
			if (!string.Equals(parts[0], rootDirectory.Name, StringComparison.OrdinalIgnoreCase))
				return null;

			Node node = rootDirectory;
			for (int i = 1; i < parts.Length && node != null; i++)
				node = node[parts[i]];
			return node;
		}

		public override string ToString() { return rootDirectory.Name; }
	}
}
