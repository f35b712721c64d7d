namespace DorbeVex.Client.Library.Core.Recovery
{
	using Alphaleonis.Win32.Filesystem;

	using VALSAFEN.Client.Core.Engines.Domain;

	using DorbeVex.Client.Library.Tools;

	using System;
	using System.Linq;

	/// <summary>
	/// Represents a folder metadata info.
	/// </summary>
	public class RecoveryDirectoryInfo
	{
		/// <summary>
		/// The directory separator char.
		/// </summary>
		private static readonly char DirectorySeparatorChar = Path.DirectorySeparatorChar;

		/// <summary>
		/// The folder path.
		/// </summary>
		private readonly string folderPath;

		/// <summary>
		/// The unique identifier of the folder to which the mete info belongs to.
		/// </summary>
		private readonly long id;

		/// <summary>
		/// The last request
		/// </summary>
		private TimeSpan lastRequest;

		/// <summary>
		/// The parent unique identifier.
		/// </summary>
		private long parentId;

		/// <summary>
		/// The name of the vault folder which is considered to be the root folder.
		/// </summary>
		private readonly string sysName;

		/// <summary>
		/// Initializes a new instance of the <see cref="RecoveryDirectoryInfo"/> class.
		/// </summary>
		/// <param name="sysName">The sys name.</param>
		/// <param name="folderPath">The folder path.</param>
		/// <param name="id">The identifier.</param>
		/// <param name="parentId">The parent identifier.</param>
		public RecoveryDirectoryInfo(string sysName, string folderPath, long id, long parentId = -1L)
		{
			this.sysName = sysName;
			// Trailing separators are trimmed, so "C:\Data\" and "C:\Data" give the same
			// FolderPath and key.
			this.folderPath = folderPath.TrimEnd(DirectorySeparatorChar);
			this.id = id;
			// Root when the path is empty, has no DataUnitPath separator, or is rooted and at most
			// 3 characters long, e.g. "C:\" trimmed to "C:".
			this.IsRoot = this.FolderPath.IsNullOrEmpty()
				|| !this.FolderPath.Contains(DataUnitPath.SeparatorChar)
				|| (Path.IsPathRooted(this.FolderPath) && this.FolderPath.Length <= 3);
			// A root given no parent gets 0; a non-root keeps -1 until the cache links it to a
			// parent.
			if (this.IsRoot && parentId == -1L)
			{
				parentId = 0;
			}

			this.ParentId = parentId;
		}

		/// <summary>
		/// Gets the full path of the folder.
		/// </summary>
		public string FolderPath => this.folderPath;

		/// <summary>
		/// Gets the identifier.
		/// </summary>
		public long Id => this.id;

		/// <summary>
		/// Gets or sets the parent identifier.
		/// </summary>
		public long ParentId
		{
			get => this.parentId;
			set => this.parentId = value;
		}

		/// <summary>
		/// Gets the name of the vault folder which is considered to be the root folder.
		/// </summary>
		public string SysName => this.sysName;

		/// <summary>
		/// Gets the generated key.
		/// </summary>
		public string Key => RecoveryRecord.GenerateFolderKey(this.SysName, this.FolderPath);

		/// <summary>
		/// Gets the parent folder key.
		/// </summary>
		/// <returns>Parent folder key.</returns>
		public string ParentKey
		{
			get
			{
				// Roots have no parent key, and callers receive null.
				if (this.IsRoot)
				{
					return null;
				}

				return RecoveryRecord.GenerateFolderKey(this.SysName, XPath.GetDirectoryName(this.FolderPath))
					.TrimEnd(DirectorySeparatorChar);
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is root folder.
		/// The folder is considered to be a root folder when its full path is rooted.
		/// </summary>
		public bool IsRoot { get; }

		/// <summary>
		/// Gets or sets the last request time.
		/// </summary>
		public TimeSpan LastRequest
		{
			get => this.lastRequest;
			set => this.lastRequest = value;
		}
	}
}
