using Jalderia.ObjectModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Jalderia.Sdk.FileSystem
{
  /// <summary>
  /// Directory info that is implemented using agent browser.
  /// </summary>
  public sealed class SessionDirectoryInfo : IDirectoryInfo
  {
    /// <summary>
    /// Maps a drive id to the ids of the entries a search starts from; both constructors key it by
    /// the drive's Id, so every search stays on that drive.
    /// </summary>
    private readonly Dictionary<Guid, IEnumerable<ulong>> entrySearchPoint;

    /// <summary>
    /// Used for a folder at the drive root: the path is "/" plus the name, Parent stays null and
    /// the drive comes from the argument, which GetDrive relies on to end its walk.
    /// </summary>
    internal SessionDirectoryInfo(FileItem directoryInfo, IFileTransfer locationBrowser, SessionDriveInfo parent)
    {
      this.LocationBrowser = locationBrowser;

      // Construct info from directory information
      this.Name = directoryInfo.Name;
      this.Path = "/" + directoryInfo.Name;
      this.ChildCount = 0;
      this.Attributes = FileAttributes.Directory;
      // The remote times are cast from unsigned to long before the FILETIME conversion; a value
      // above long.MaxValue turns negative and FromFileTime throws.
      this.CreationTime = DateTime.FromFileTime((long)directoryInfo.CreationTime);
      this.CreationTimeUtc = DateTime.FromFileTimeUtc((long)directoryInfo.CreationTime);
      // The item carries no access time, so last access and last write both take the modification
      // time.
      this.LastAccessTime = this.LastWriteTime = DateTime.FromFileTime((long)directoryInfo.ModificationTime);
      this.LastAccessTimeUtc = this.LastWriteTimeUtc = DateTime.FromFileTimeUtc((long)directoryInfo.ModificationTime);
      this.Extension = System.IO.Path.GetExtension(this.Name);
      this.Parent = null;
      this.Drive = parent;
      this.Id = directoryInfo.Id;
      this.ParentId = directoryInfo.ParentId;
      // Searches from this folder start at its own Id on the drive; entries below it are found
      // through that id rather than through the path.
      this.entrySearchPoint = new Dictionary<Guid, IEnumerable<ulong>> { { this.Drive.Id, new ulong[] { this.Id } } };
    }

    /// <summary>
    /// Constructs a directory description by using received information.
    /// </summary>
    /// <param name="directoryInfo">Information about the directory.</param>
    /// <param name="locationBrowser">A browser that provides value information to this object.</param>
    /// <param name="parent">The directory instance that contains the new directory.</param>
    internal SessionDirectoryInfo(FileItem directoryInfo, IFileTransfer locationBrowser, IDirectoryInfo parent)
    {
      this.LocationBrowser = locationBrowser;

      // Construct info from directory information
      this.Name = directoryInfo.Name;
      // Paths are joined with "/" whatever the local separator is, e.g. parent "/Docs" and name
      // "A" give "/Docs/A".
      this.Path = parent.Path + "/" + directoryInfo.Name;
      this.ChildCount = 0;
      this.Attributes = FileAttributes.Directory;

      // Only these six remote flags are carried over; any other remote bit is dropped.
      if ((directoryInfo.Attrib & Jalderia.Common.JalderiaFileAttributes.Hidden) != 0)
      {
        this.Attributes |= FileAttributes.Hidden;
      }

      if ((directoryInfo.Attrib & Jalderia.Common.JalderiaFileAttributes.System) != 0)
      {
        this.Attributes |= FileAttributes.System;
      }

      if ((directoryInfo.Attrib & Jalderia.Common.JalderiaFileAttributes.Compressed) != 0)
      {
        this.Attributes |= FileAttributes.Compressed;
      }

      if ((directoryInfo.Attrib & Jalderia.Common.JalderiaFileAttributes.Encrypted) != 0)
      {
        this.Attributes |= FileAttributes.Encrypted;
      }

      if ((directoryInfo.Attrib & Jalderia.Common.JalderiaFileAttributes.ReparsePoint) != 0)
      {
        this.Attributes |= FileAttributes.ReparsePoint;
      }

      if ((directoryInfo.Attrib & Jalderia.Common.JalderiaFileAttributes.ReadOnly) != 0)
      {
        this.Attributes |= FileAttributes.ReadOnly;
      }

      this.CreationTime = DateTime.FromFileTime((long)directoryInfo.CreationTime);
      this.CreationTimeUtc = DateTime.FromFileTimeUtc((long)directoryInfo.CreationTime);
      this.LastAccessTime = this.LastWriteTime = DateTime.FromFileTime((long)directoryInfo.ModificationTime);
      this.LastAccessTimeUtc = this.LastWriteTimeUtc = DateTime.FromFileTimeUtc((long)directoryInfo.ModificationTime);
      this.Extension = System.IO.Path.GetExtension(this.Name);
      this.Parent = parent;
      // The parent must be a SessionDirectoryInfo; any other IDirectoryInfo makes the cast yield
      // null and this line throw NullReferenceException.
      this.Drive = (parent as SessionDirectoryInfo).GetDrive();
      this.Id = directoryInfo.Id;
      this.ParentId = directoryInfo.ParentId;
      this.entrySearchPoint = new Dictionary<Guid, IEnumerable<ulong>> { { this.Drive.Id, new ulong[] { this.Id } } };
    }

    /// <summary>
    /// File transfer service that is used for communicating with the agent.
    /// </summary>
    public IFileTransfer LocationBrowser { get; set; }

    /// <summary>
    /// Readable drive that contains this folder.
    /// </summary>
    public SessionDriveInfo Drive { get; set; }

    /// <summary>
    /// Gets the unique identifier for the directory parent.
    /// </summary>
    public UInt64 ParentId { get; set; }

    /// <summary>
    /// Gets the unique identifier for the directory.
    /// </summary>
    public UInt64 Id { get; set; }

    /// <summary>
    /// Gets the name of this item.
    /// </summary>
    public string Name { get; private set; }

    /// <summary>
    /// Gets the full path to the directory.
    /// </summary>
    public string Path { get; private set; }

    /// <summary>
    /// Gets the number of child items of this item.
    /// </summary>
    public int ChildCount { get; private set; }

    /// <summary>
    /// Gets or sets the attributes for the current file or directory.
    /// </summary>
    public FileAttributes Attributes { get; private set; }

    /// <summary>
    /// Gets or sets the creation time of the current file or directory.
    /// </summary>
    public DateTime CreationTime { get; private set; }

    /// <summary>
    /// Gets or sets the creation time, in coordinated universal time (UTC), of the current file or directory.
    /// </summary>
    public DateTime CreationTimeUtc { get; private set; }

    /// <summary>
    /// Gets or sets the time the current file or directory was last accessed.
    /// </summary>
    public DateTime LastAccessTime { get; private set; }

    /// <summary>
    /// Gets or sets the time, in coordinated universal time (UTC), that the current file or directory was last accessed.
    /// </summary>
    public DateTime LastAccessTimeUtc { get; private set; }

    /// <summary>
    /// Gets or sets the time when the current file or directory was last written to.
    /// </summary>
    public DateTime LastWriteTime { get; private set; }

    /// <summary>
    /// Gets or sets the time, in coordinated universal time (UTC), when the current file or directory was last written to.
    /// </summary>
    public DateTime LastWriteTimeUtc { get; private set; }

    /// <summary>
    /// Gets the string representing the extension part of the file.
    /// </summary>
    public string Extension { get; private set; }

    /// <summary>
    /// Gets parent directory of a specified subdirectory.
    /// </summary>
    public IDirectoryInfo Parent { get; private set; }

    /// <summary>
    /// Moving its instance or its contents to a new path is prohibited in agent's browser.
    /// </summary>
    /// <param name="destFileName">The path to move the directory to.</param>
    public void MoveTo(string destFileName)
    {
      throw new NotSupportedException("The operation is prohibited.");
    }

    /// <summary>
    /// Deleting a directory is prohibited in agent's browser.
    /// </summary>
    /// <param name="recursive">true to remove directories, subdirectories, and files in path; otherwise, false.</param>
    public void Delete(bool recursive)
    {
      throw new NotSupportedException("The operation is prohibited");
    }

    /// <summary>
    /// Returns an enumerable collection of directory information in the current directory.
    /// </summary>
    /// <returns>An enumerable collection of directories in the current directory.</returns>
    public IEnumerable<IDirectoryInfo> EnumerateDirectories()
    {
      return this.EnumerateDirectories("*", System.IO.SearchOption.TopDirectoryOnly);
    }

    /// <summary>
    /// Returns an enumerable collection of directory information in the current directory.
    /// </summary>
    /// <param name="searchPattern">Search string, such as "System*.dll".</param>
    /// <returns>An enumerable collection of directories that matches searchPattern and options.</returns>
    public IEnumerable<IDirectoryInfo> EnumerateDirectories(string searchPattern)
    {
      return this.EnumerateDirectories(searchPattern, System.IO.SearchOption.TopDirectoryOnly);
    }

    /// <summary>
    /// Returns an enumerable collection of directory information in the current directory.
    /// </summary>
    /// <param name="searchPattern">Search string, such as "System*.dll".</param>
    /// <param name="searchOption">One of the enumeration values that specifies whether the search operation should include only the current directory or all subdirectories.</param>
    /// <returns>An enumerable collection of directories matches searchPattern and searchOption.</returns>
    public IEnumerable<IDirectoryInfo> EnumerateDirectories(string searchPattern, System.IO.SearchOption searchOption)
    {
      // Only AllDirectories asks for a recursive search; every other option value is treated as
      // top level only.
      var searchFilter = new FileSearchFilter(this.entrySearchPoint, searchPattern, searchOption == System.IO.SearchOption.AllDirectories);
      IDictionary<Guid, IEnumerable<FileItem>> directories = null;
      // One call to the file-transfer service per enumeration; the result is not cached, so each
      // call asks the agent again.
      var data = this.LocationBrowser.EnumFiles(searchFilter);
      if (data != null)
      {
        // Copies the keyed result into a typed dictionary; a value that is not a sequence of
        // FileItem fails the cast here.
        directories = data.Keys.Cast<Guid>().ToDictionary(c => c, c => (IEnumerable<FileItem>)data[c]);
      }

      // A null result, an empty one, or one without this drive's key all yield an empty array
      // rather than null.
      if (directories == null || directories.Count == 0 || directories.ContainsKey(this.Drive.Id) == false)
      {
        return new SessionDirectoryInfo[0];
      }

      // The returned sequence is lazy, so new SessionDirectoryInfo objects are built again on each
      // enumeration.
      var resultItems = this.EnumerateFolders(directories[this.Drive.Id]);
      return resultItems;
    }

    /// <summary>
    /// Returns an enumerable collection of file information in the current directory.
    /// </summary>
    /// <returns>An enumerable collection of the files in the current directory.</returns>
    public IEnumerable<IFileInfo> EnumerateFiles()
    {
      return this.EnumerateFiles("*", System.IO.SearchOption.TopDirectoryOnly);
    }

    /// <summary>
    /// Returns an enumerable collection of file information in the current directory.
    /// </summary>
    /// <param name="searchPattern">Search string, such as "System*.dll".</param>
    /// <returns>An enumerable collection of files that matches searchPattern.</returns>
    public IEnumerable<IFileInfo> EnumerateFiles(string searchPattern)
    {
      return this.EnumerateFiles(searchPattern, System.IO.SearchOption.TopDirectoryOnly);
    }

    /// <summary>
    /// Returns an enumerable collection of file information in the current directory.
    /// </summary>
    /// <param name="searchPattern">Search string, such as "System*.dll".</param>
    /// <param name="searchOption">One of the enumeration values that specifies whether the search operation should include only the current directory or all subdirectories.</param>
    /// <returns>An enumerable collection of files that matches searchPattern and searchOption.</returns>
    public IEnumerable<IFileInfo> EnumerateFiles(string searchPattern, System.IO.SearchOption searchOption)
    {
      // Same flow as the directory search, but the result is filtered down to plain files.
      var searchFilter = new FileSearchFilter(this.entrySearchPoint, searchPattern, searchOption == System.IO.SearchOption.AllDirectories);
      IDictionary<Guid, IEnumerable<FileItem>> files = null;
      var data = this.LocationBrowser.EnumFiles(searchFilter);
      if (data != null)
      {
        files = data.Keys.Cast<Guid>().ToDictionary(c => c, c => (IEnumerable<FileItem>)data[c]);
      }

      // As for directories, a missing, empty or other-drive result yields an empty array rather
      // than null.
      if (files == null || files.Count == 0 || files.ContainsKey(this.Drive.Id) == false)
      {
        return new SessionFileInfo[0];
      }

      var resultItems = this.EnumerateFiles(files[this.Drive.Id]);
      return resultItems;
    }

    /// <summary>
    /// Creating a subdirectory is prohibited in agent's browser.
    /// </summary>
    /// <param name="path">Path of a subdirectory.</param>
    /// <returns>The subdirectory added to the location.</returns>
    public IDirectoryInfo CreateSubdirectory(string path)
    {
      throw new NotSupportedException("The operation is prohibited");
    }

    /// <summary>
    /// Enumerates directories from the items.
    /// </summary>
    /// <param name="items">An enumerable collection of directories.</param>
    /// <returns>An enumerable collection of directories.</returns>
    public IEnumerable<IDirectoryInfo> EnumerateFolders(IEnumerable<FileItem> items)
    {
      // Every item that has the Directory flag is made a child of the folder its ParentId names
      // among those built before it (a recursive search lists a folder before its content), else
      // of this folder.
      var folders = new Dictionary<ulong, IDirectoryInfo>();
      var resultItems = items.Where(item => ((item.Attrib & Jalderia.Common.JalderiaFileAttributes.Directory) != 0)).Select(item =>
        folders[item.Id] = new SessionDirectoryInfo(item, this.LocationBrowser, folders.ContainsKey(item.ParentId) ? folders[item.ParentId] : this));
      return resultItems;
    }

    /// <summary>
    /// Enumerates files from the items.
    /// </summary>
    /// <param name="items">An enumerable collection of files.</param>
    /// <returns>An enumerable collection of files.</returns>
    public IEnumerable<IFileInfo> EnumerateFiles(IEnumerable<FileItem> items)
    {
      // An item counts as a file only if none of the Drive, Directory or Volume flags is set. In a
      // recursive search a file is in the listed folder its ParentId names, else in this folder.
      var folders = this.EnumerateFolders(items).ToDictionary(folder => ((SessionDirectoryInfo)folder).Id);
      var resultItems = items
        .Where(item => ((item.Attrib & (Jalderia.Common.JalderiaFileAttributes.Drive | Jalderia.Common.JalderiaFileAttributes.Directory | Jalderia.Common.JalderiaFileAttributes.Volume)) == 0))
        .Select(item => new SessionFileInfo(item, this.LocationBrowser, folders.ContainsKey(item.ParentId) ? folders[item.ParentId] : this));
      return resultItems;
    }

    /// <summary>
    /// Walks up the parents until a folder with a drive is found; the walk ends at a root folder,
    /// whose drive is always set.
    /// </summary>
    internal SessionDriveInfo GetDrive()
    {
      if (this.Drive != null)
      {
        return this.Drive;
      }

      return (this.Parent as SessionDirectoryInfo).GetDrive();
    }
  }
}
