/*
 * Holds an unchanging description of one file-system entry: its path, size, UTC modification time
 * and attribute flags, with file-or-folder status taken from the Directory flag.
 */
using System;
using System.IO;

namespace VALSAFEN.Client.Core.Engine
{
	public class FileEntry
	{
		private readonly FileAttributes attributes;
		private readonly long length;
		private readonly DateTime modifiedUtc;
		private readonly string path;

		public FileEntry(string path, long length, DateTime modifiedUtc, FileAttributes attributes)
		{
			this.path = path;
			this.modifiedUtc = modifiedUtc;
			this.length = length;
			this.attributes = attributes;
		}

		/// <summary>
		/// Any entry without the Directory flag counts as a file.
		/// </summary>
		public bool IsFile => !IsFolder;
		public bool IsFolder => HasAttribute(FileAttributes.Directory);

		/// <summary>
		/// True only when every bit of the given flag is set, so passing Directory | Hidden needs
		/// both.
		/// </summary>
		public bool HasAttribute(FileAttributes attribute) => (attributes & attribute) == attribute;

		public string FileName() => System.IO.Path.GetFileName(path);
		public string FolderName() => System.IO.Path.GetDirectoryName(path);

		public string Path => path;

		public long Length => length;

		public virtual DateTime ModifiedUtc => modifiedUtc;

		public FileAttributes Attributes => attributes;

		public virtual string PhysicalPath => Path;
	}
}
