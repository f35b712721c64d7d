using System;
using System.Collections.Generic;

using CalnoNo.Domain;
using DorbeVex.Common;
using VALSAFEN.SharedEverywhere;

namespace CalnoNo
{
	/// <summary>
	/// A named media category (documents, images...): the drives a scan told it about and the
	/// files of their trees that its filter matches.
	/// </summary>
	public class Media
	{
		readonly string name;
		readonly MediaFilter filter;
		readonly List<Drive> drives = new List<Drive>();

		public Media(string name, params string[] extensions) : this(name, new MediaFilter(extensions)) { }

		public Media(string name, MediaFilter filter)
		{
			Guard.AgainstNull(filter, "filter");

			this.name = name;
			this.filter = filter;
		}

		public string Name { get { return name; } }

		public MediaFilter Filter { get { return filter; } }

		public void AddDrive(Drive drive)
		{
			Guard.AgainstNull(drive, "drive");
			lock (drives) drives.Add(drive);
		}

		/// <summary>
		/// The matching files of every drive, found by a FilesCalculator with this media's filter.
		/// </summary>
		public Node[] Files
		{
			get {
				FilesCalculator calculator = new FilesCalculator(filter);
				lock (drives)
					foreach (Drive drive in drives)
						drive.RootDirectory.Visit(calculator);
				return calculator.Files;
			}
		}

		public int FilesCount { get { return Files.Length; } }

		/// <summary>
		/// Sum of the file sizes; a file whose size cannot be read (-1) adds nothing.
		/// </summary>
		public long TotalFileSize
		{
			get {
				long total = 0;
				foreach (Node file in Files)
					if (file.Size > 0) total += file.Size;
				return total;
			}
		}

		public string TotalFileSizeInUnits { get { return TotalFileSize.ToSizeString(); } }

		/// <summary>
		/// Takes the file or folder at the rooted path out of the results; a path that is not in
		/// them changes nothing.
		/// </summary>
		public void Remove(string path)
		{
			if (!System.IO.Path.IsPathRooted(path))
				throw MediaOperationException.PathIsNotRooted(path);

			lock (drives)
				foreach (Drive drive in drives)
				{
					Node node = drive.Find(path);
					if (node == null) continue;
					if (node == drive.RootDirectory)
						foreach (Node child in node.Children) child.Delete(true);
					else
						node.Delete(true);
				}
		}

		public override string ToString() { return name; }
	}
}
