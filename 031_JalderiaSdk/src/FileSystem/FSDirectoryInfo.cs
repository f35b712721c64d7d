namespace Jalderia.Sdk.FileSystem
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using Jalderia.ObjectModel.ComputerEnvironment;
    using DirectoryInfo = Jalderia.ObjectModel.ComputerEnvironment.DirectoryInfo;

    public sealed class FSDirectoryInfo : IDirectoryInfo
    {
        #region Constructors

        public FSDirectoryInfo(DirectoryInfo directoryInfo, ILocationBrowser locationBrowser) : this(directoryInfo, locationBrowser, null) { }

        /// <summary>
        /// Snapshot of the given entry; parent is null when built from a drive or share listing, or
        /// through the two-argument constructor.
        /// </summary>
        public FSDirectoryInfo(DirectoryInfo directoryInfo, ILocationBrowser locationBrowser, IDirectoryInfo parent)
        {
            this.LocationBrowser = locationBrowser;

            this.Name = directoryInfo.Name;

            this.Path = directoryInfo.Path;

            this.ChildCount = directoryInfo.ChildCount;

            this.Attributes = directoryInfo.Attributes;

            this.CreationTime = directoryInfo.CreationTime;

            this.CreationTimeUtc = directoryInfo.CreationTimeUtc;

            this.LastAccessTime = directoryInfo.LastAccessTime;

            this.LastAccessTimeUtc = directoryInfo.LastAccessTimeUtc;

            this.LastWriteTime = directoryInfo.LastWriteTime;

            this.LastWriteTimeUtc = directoryInfo.LastWriteTimeUtc;

            // Computed from the path, so a directory named like "data.old" reports ".old".
            this.Extension = System.IO.Path.GetExtension(directoryInfo.Path);

            this.Parent = parent;
        }

        #endregion

        #region ILocationItemInfo Members

        public ILocationBrowser LocationBrowser
        {
            get;
            set;
        }

        public string Name
        {
            get;
            private set;
        }

        public string Path
        {
            get;
            private set;
        }

        public int ChildCount
        {
            get;
            private set;
        }

        #endregion

        #region IFileSystemInfo Members

        /// <summary>
        /// Represents the attributes of the current System.IO.FileSystemInfo object.
        /// </summary>
        public System.IO.FileAttributes Attributes
        {
            get;
            private set;
        }

        /// <summary>
        /// Provides the creation time of the current object.
        /// </summary>
        public System.DateTime CreationTime
        {
            get;
            private set;
        }

        /// <summary>
        /// Provides the creation time, in coordinated universal time (UTC), of the current object.
        /// </summary>
        public System.DateTime CreationTimeUtc
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the time the current object was last accessed.
        /// </summary>
        public System.DateTime LastAccessTime
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the time, in coordinated universal time (UTC), the current object was last accessed.
        /// </summary>
        public System.DateTime LastAccessTimeUtc
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the time when the current object was last written.
        /// </summary>
        public System.DateTime LastWriteTime
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the time, in coordinated universal time (UTC), when the current object was last written to.
        /// </summary>
        public System.DateTime LastWriteTimeUtc
        {
            get;
            private set;
        }

        /// <summary>
        /// For files, gets the string representing the extension part of the file. For directories, gets the string representing the extension of the directory
        /// </summary>
        public string Extension
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the parent directory.
        /// </summary>
        public IDirectoryInfo Parent
        {
            get;
            private set;
        }

        /// <summary>
        /// Moves a file or a directory and its contents to a new location.
        /// </summary>
        /// <param name="destFileName">The path to move the file or directory to.</param>
        public void MoveTo(string destFileName)
        {
            // The rename is addressed by the split path segments, while the new name goes in as
            // the last segment.
            string[] paths = this.LocationBrowser.SplitAddress(this.Path);
            // Local state is updated only after RenameItem returns, so if it throws, Name and Path
            // keep their old values.
            this.LocationBrowser.RenameItem(paths, destFileName);
            this.Name = destFileName;
            // Mutates the array just used for the rename to form the new path, so only the last
            // segment may change; destFileName is treated as a name, not a full path.
            paths[paths.Length - 1] = destFileName;
            this.Path = this.LocationBrowser.BuildAddress(paths);
        }

        /// <summary>
        /// Deletes a file or directory.
        /// </summary>
        public void Delete(bool recursive)
        {
            // Unlike MoveTo, this splits on both separator characters itself rather than using
            // SplitAddress.
            this.LocationBrowser.DeleteItem(this.Path.Split(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar), recursive);

            // The object remains after deletion; only the child count is cleared.
            this.ChildCount = 0;
        }

        #endregion

        #region IDirectoryInfo Members

        /// <summary>
        /// Enumerates the subdirectories of the specified directory.
        /// </summary>
        public IEnumerable<IDirectoryInfo> EnumerateDirectories()
        {
            // Returns only subdirectories; files in the listing are filtered out by Enumerate.
            List<LocationItemInfo> items = this.LocationBrowser.EnumItems(new string[] { this.Path });

            return this.Enumerate(items);
        }

        /// <summary>
        /// Enumerates the subdirectories that match he specified search pattern in the specified directory.
        /// </summary>
        /// <param name="searchPattern">The search string to match against the names of subdirectories. The search pattern cannot contain any of the invalid path characters.</param>
        public IEnumerable<IDirectoryInfo> EnumerateDirectories(string searchPattern)
        {
            List<LocationItemInfo> items = this.LocationBrowser.EnumItems(new string[] { this.Path }, searchPattern);

            return this.Enumerate(items);
        }

        /// <summary>
        /// Enumerates the subdirectories that match he specified search pattern and search subdirectory option.
        /// </summary>
        /// <param name="searchPattern">The search string to match against the names of subdirectories. The search pattern cannot contain any of the invalid path characters.</param>
        /// <param name="searchOption">One of the System.IO.SearchOption values that specifies whether the search should include only the current directory or should include all subdirectories.</param>
        public IEnumerable<IDirectoryInfo> EnumerateDirectories(string searchPattern, SearchOption searchOption)
        {
            List<LocationItemInfo> items = this.LocationBrowser.EnumItems(new string[] { this.Path }, searchPattern, searchOption);

            return this.Enumerate(items);
        }

        /// <summary>
        /// Enumerates the files in the directory.
        /// </summary>
        public IEnumerable<IFileInfo> EnumerateFiles()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Enumerates the files that match the search pattern.
        /// </summary>
        /// <param name="searchPattern">The search string to match against the names of directories. The search pattern cannot contain any of the invalid path characters.</param>
        public IEnumerable<IFileInfo> EnumerateFiles(string searchPattern)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Enumerates the files that match the search pattern and option.
        /// </summary>
        /// <param name="searchPattern">The search string to match against the names of directories. The search pattern cannot contain any of the invalid path characters.</param>
        /// <param name="searchOption">One of the System.IO.SearchOption values that specifies whether the search should include only the current directory or should include all subdirectories.</param>
        public IEnumerable<IFileInfo> EnumerateFiles(string searchPattern, SearchOption searchOption)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Creates a subdirectory.
        /// </summary>
        /// <param name="path">The specified path. This cannot be a different disk volume.</param> 
        public IDirectoryInfo CreateSubdirectory(string path)
        {
            // The address is the current path plus the new name as the last segment.
            LocationItemInfo itemInfo;

            this.LocationBrowser.CreateItem(new string[] { this.Path, path }, out itemInfo);

            // The count grows only when the browser returned an item.
            if (itemInfo != null)
            {
                this.ChildCount += 1;
            }

            // If itemInfo is null or not a DirectoryInfo, the constructor receives null and throws
            // when it reads from it.
            return new FSDirectoryInfo(itemInfo as DirectoryInfo, this.LocationBrowser, this);
        }

        #endregion

        public System.Collections.Generic.IEnumerable<IDirectoryInfo> Enumerate(System.Collections.Generic.IEnumerable<LocationItemInfo> items)
        {
            // Each returned wrapper takes this directory as its parent, so Parent chains are
            // available only from directory listings.
            return items.Where((LocationItemInfo item) => { return item is Jalderia.ObjectModel.ComputerEnvironment.DirectoryInfo; }).Select<LocationItemInfo, FSDirectoryInfo>((LocationItemInfo item) => { return new FSDirectoryInfo(item as Jalderia.ObjectModel.ComputerEnvironment.DirectoryInfo, this.LocationBrowser, this); });
        }
    }
}
