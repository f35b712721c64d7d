using Jalderia.ObjectModel;
using System;
using System.Linq;
using System.IO;

namespace Jalderia.Sdk.FileSystem
{
  /// <summary>
  /// File info that is implemented using agent browser.
  /// </summary>
  public sealed class SessionFileInfo : IFileInfo
  {
    /// <summary>
    /// Constructs a file description by using received information.
    /// </summary>
    /// <param name="fileInfo">Information about the file.</param>
    /// <param name="locationBrowser">A browser that provides value information to this object.</param>
    /// <param name="parent">The directory instance that contains the new file.</param>
    internal SessionFileInfo(FileItem fileInfo, IFileTransfer locationBrowser, IDirectoryInfo parent)
    {
      this.LocationBrowser = locationBrowser;

      // Construct info from file information
      this.Name = fileInfo.Name;
      this.Path = parent.Path + "/" + this.Name;
      this.ChildCount = 0;
      // Normal is set first as a starting value and cleared after the flags are copied, because it
      // is only valid on its own.
      this.Attributes = FileAttributes.Normal;

      if ((fileInfo.Attrib & Jalderia.Common.JalderiaFileAttributes.Archive) != 0)
      {
        this.Attributes |= FileAttributes.Archive;
      }

      if ((fileInfo.Attrib & Jalderia.Common.JalderiaFileAttributes.Hidden) != 0)
      {
        this.Attributes |= FileAttributes.Hidden;
      }

      if ((fileInfo.Attrib & Jalderia.Common.JalderiaFileAttributes.System) != 0)
      {
        this.Attributes |= FileAttributes.System;
      }

      if ((fileInfo.Attrib & Jalderia.Common.JalderiaFileAttributes.Compressed) != 0)
      {
        this.Attributes |= FileAttributes.Compressed;
      }

      if ((fileInfo.Attrib & Jalderia.Common.JalderiaFileAttributes.Encrypted) != 0)
      {
        this.Attributes |= FileAttributes.Encrypted;
      }

      if ((fileInfo.Attrib & Jalderia.Common.JalderiaFileAttributes.ReparsePoint) != 0)
      {
        this.Attributes |= FileAttributes.ReparsePoint;
      }

      if ((fileInfo.Attrib & Jalderia.Common.JalderiaFileAttributes.ReadOnly) != 0)
      {
        this.Attributes |= FileAttributes.ReadOnly;
      }

      // Clearing Normal here means a file with no copied flags ends up with an attribute value of
      // zero rather than Normal.
      this.Attributes &= ~FileAttributes.Normal;

      this.CreationTime = DateTime.FromFileTime((long)fileInfo.CreationTime);
      this.CreationTimeUtc = DateTime.FromFileTimeUtc((long)fileInfo.CreationTime);
      this.LastAccessTime = this.LastWriteTime = DateTime.FromFileTime((long)fileInfo.ModificationTime);
      this.LastAccessTimeUtc = this.LastWriteTimeUtc = DateTime.FromFileTimeUtc((long)fileInfo.ModificationTime);
      // The extension is taken from the full path; for a name with no dot this is an empty string.
      this.Extension = System.IO.Path.GetExtension(this.Path);
      this.Directory = parent;
      this.Id = fileInfo.Id;
      this.ParentId = fileInfo.ParentId;
    }

    /// <summary>
    /// File transfer service that is used for communicating with the agent.
    /// </summary>
    public IFileTransfer LocationBrowser { get; set; }

    /// <summary>
    /// Gets the unique identifier for the file parent.
    /// </summary>
    public UInt64 ParentId { get; set; }

    /// <summary>
    /// Gets the unique identifier for the file.
    /// </summary>
    public UInt64 Id { get; set; }

    /// <summary>
    /// Gets the name of this item.
    /// </summary>
    public string Name { get; private set; }

    /// <summary>
    /// Gets the full path to the file.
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
    /// Gets the directory that contains the file.
    /// </summary>
    public IDirectoryInfo Directory { get; private set; }

    /// <summary>
    /// Gets the size, in bytes, of the current file.
    /// </summary>
    public long Length
    {
      get
      {
        // The remote item gives no size here, so reading Length always throws.
        throw new NotSupportedException("The operation is not supported");
      }
    }

    /// <summary>
    /// Moving its instance or its contents to a new path is prohibited in agent's browser.
    /// </summary>
    /// <param name="destFileName">The path to move the file to.</param>
    public void MoveTo(string destFileName)
    {
      throw new NotSupportedException("The operation is prohibited");
    }

    /// <summary>
    /// Deleting a file is prohibited in agent's browser.
    /// </summary>
    /// <param name="recursive">true to remove file, subdirectories, and files in path; otherwise, false.</param>
    public void Delete(bool recursive)
    {
      throw new NotSupportedException("The operation is prohibited");
    }

    /// <summary>
    /// Gets a stream for reading the file.
    /// </summary>
    /// <returns>A stream for reading the file.</returns>
    public Stream GetStream()
    {
      // The drive is found through the containing folder; this needs Directory to be a
      // SessionDirectoryInfo or the call throws NullReferenceException.
      var drive = (this.Directory as SessionDirectoryInfo).GetDrive();
      // The file is opened by drive id and the "/"-joined path built in the constructor, not by
      // Id.
      var stream = this.LocationBrowser.GetFileStream(drive.Id, this.Path);
      return stream;
    }
  }
}
