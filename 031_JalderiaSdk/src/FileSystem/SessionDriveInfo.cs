using Jalderia.ObjectModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Jalderia.Sdk.FileSystem
{
  /// <summary>
  /// Drive info that is implemented using agent browser.
  /// </summary>
  public sealed class SessionDriveInfo : IDriveInfo
  {
    /// <summary>
    /// Holds the drive's id mapped to null; a null id list makes searches start at the drive root.
    /// </summary>
    private readonly Dictionary<Guid, IEnumerable<ulong>> entrySearchPoint;

    /// <summary>
    /// Constructs a drive description by using agent browser.
    /// </summary>
    /// <param name="driveInfo">Information about the drive.</param>
    /// <param name="locationBrowser">A browser that provides value information to this object.</param>
    public SessionDriveInfo(VolumeItem driveInfo, IFileTransfer locationBrowser)
    {
      this.LocationBrowser = locationBrowser;

      // Construct info about the drive
      this.Id = driveInfo.Id;
      this.Name = driveInfo.Name;
      // A letter gives "X:" and then the local separator, e.g. 'C' gives "C:\"; with no letter the
      // path is just the separator.
      this.Path = driveInfo.Letter != '\0' ? string.Format("{0}:", driveInfo.Letter) : string.Empty;
      this.Path += System.IO.Path.DirectorySeparatorChar;
      this.ChildCount = 0;
      // Free space comes in as unsigned and is cast to long; both free space values come from the
      // same field.
      this.AvailableFreeSpace = (long)driveInfo.FreeSpace;
      this.DriveFormat = driveInfo.FileSystemType.ToString();
      // The remote item does not give a drive type, so it is always Unknown, and the drive is
      // always reported as ready.
      this.DriveType = DriveType.Unknown;
      this.IsReady = true;
      this.TotalSize = (long)driveInfo.Size;
      this.TotalFreeSpace = (long)driveInfo.FreeSpace;
      this.VolumeLabel = driveInfo.Label;
      this.entrySearchPoint = new Dictionary<Guid, IEnumerable<ulong>> { { this.Id, null } };
    }

    /// <summary>
    /// File transfer service that is used for communicating with the agent.
    /// </summary>
    public IFileTransfer LocationBrowser { get; set; }

    /// <summary>
    /// Gets the unique identifier for the drive.
    /// </summary>
    public Guid Id { get; private set; }

    /// <summary>
    /// Gets the name of this item.
    /// </summary>
    public string Name { get; private set; }

    /// <summary>
    /// Gets the full path to the drive.
    /// </summary>
    public string Path { get; private set; }

    /// <summary>
    /// Gets the number of child items of this item.
    /// </summary>
    public int ChildCount { get; private set; }

    /// <summary>
    /// Gets the amount of available free space on a drive, in bytes.
    /// </summary>
    public long AvailableFreeSpace { get; private set; }

    /// <summary>
    /// Gets the name of the file system, such as NTFS or FAT32.
    /// </summary>
    public string DriveFormat { get; private set; }

    /// <summary>
    /// Gets the drive type.
    /// </summary>
    public DriveType DriveType { get; private set; }

    /// <summary>
    /// Gets or sets a value indicating whether a drive is ready.
    /// </summary>
    public bool IsReady { get; private set; }

    /// <summary>
    /// Gets the total amount of free space available on a drive, in bytes.
    /// </summary>
    public long TotalFreeSpace { get; private set; }

    /// <summary>
    /// Gets the total size of storage space on a drive, in bytes.
    /// </summary>
    public long TotalSize { get; private set; }

    /// <summary>
    /// Gets or sets the volume label of a drive.
    /// </summary>
    public string VolumeLabel { get; private set; }

    /// <summary>
    /// Returns an enumerable collection of directory information in the root of the drive.
    /// </summary>
    /// <returns>An enumerable collection of the directories in the root of the drive.</returns>
    public IEnumerable<IDirectoryInfo> EnumerateDirectories()
    {
      return this.EnumerateDirectories("*", System.IO.SearchOption.TopDirectoryOnly);
    }

    /// <summary>
    /// Returns an enumerable collection of directory information in the root of the drive.
    /// </summary>
    /// <param name="searchPattern">Search string, such as "System*.dll".</param>
    /// <returns>An enumerable collection of directories that matches searchPattern.</returns>
    public IEnumerable<IDirectoryInfo> EnumerateDirectories(string searchPattern)
    {
      return this.EnumerateDirectories(searchPattern, System.IO.SearchOption.TopDirectoryOnly);
    }

    /// <summary>
    /// Returns an enumerable collection of directory information in the root of the drive.
    /// </summary>
    /// <param name="searchPattern">Search string, such as "System*.dll".</param>
    /// <param name="searchOption">One of the enumeration values that specifies whether the search operation should include only the current directory or all subdirectories.</param>
    /// <returns>An enumerable collection of directories that matches searchPattern and searchOption.</returns>
    public IEnumerable<IDirectoryInfo> EnumerateDirectories(string searchPattern, System.IO.SearchOption searchOption)
    {
      var searchFilter = new FileSearchFilter(this.entrySearchPoint, searchPattern, searchOption == System.IO.SearchOption.AllDirectories);
      IDictionary<Guid, IEnumerable<FileItem>> directories = null;
      var data = this.LocationBrowser.EnumFiles(searchFilter);
      if (data != null)
      {
        directories = data.Keys.Cast<Guid>().ToDictionary(c => c, c => (IEnumerable<FileItem>)data[c]);
      }

      // A null result, an empty one, or one without this drive's id gives an empty array.
      if (directories == null || directories.Count == 0 || directories.ContainsKey(this.Id) == false)
      {
        return new SessionDirectoryInfo[0];
      }

      var resultItems = this.EnumerateFolders(directories[this.Id]);
      return resultItems;
    }

    /// <summary>
    /// Enumerates directories from the items.
    /// </summary>
    /// <param name="items">An enumerable collection of directories.</param>
    /// <returns>An enumerable collection of directories.</returns>
    public IEnumerable<IDirectoryInfo> EnumerateFolders(IEnumerable<FileItem> items)
    {
      // Keeps only items flagged as directories; each is built by the root-folder constructor, so
      // its drive is this instance, unless a recursive search lists it below a folder built before
      // it (its ParentId), which is then its parent.
      var folders = new Dictionary<ulong, IDirectoryInfo>();
      var resultItems = items.Where(item => (0 != (item.Attrib & Jalderia.Common.JalderiaFileAttributes.Directory))).Select(item =>
        folders[item.Id] = folders.ContainsKey(item.ParentId) ? new SessionDirectoryInfo(item, this.LocationBrowser, folders[item.ParentId]) : new SessionDirectoryInfo(item, this.LocationBrowser, this));
      return resultItems;
    }
  }
}
