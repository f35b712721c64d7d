namespace Jalderia.Sdk.FileSystem
{
    using System.Collections.Generic;
    using System.Linq;
    using Jalderia.ObjectModel.ComputerEnvironment;
    using System.IO;

    /// <summary>
    /// Provides an indicator of the type of drive
    /// </summary>
    public sealed class FSDriveInfo : IDriveInfo
    {
        /// <summary>
        /// A snapshot: every value is copied once here and never refreshed, so space and readiness
        /// go stale after construction.
        /// </summary>
        public FSDriveInfo(Jalderia.ObjectModel.ComputerEnvironment.DriveInfo driveInfo, ILocationBrowser locationBrowser)
        {
            // Kept so directory enumeration can go back through the same browser.
            this.LocationBrowser = locationBrowser;

            this.Name = driveInfo.Name;
            this.Path = driveInfo.Path;
            this.ChildCount = driveInfo.ChildCount;

            this.AvailableFreeSpace = driveInfo.AvailableFreeSpace;
            this.DriveFormat = driveInfo.DriveFormat;
            this.DriveType = driveInfo.DriveType;
            this.IsReady = driveInfo.IsReady;
            this.TotalSize = driveInfo.TotalSize;
            this.TotalFreeSpace = driveInfo.TotalFreeSpace;
            this.VolumeLabel = driveInfo.VolumeLabel;
        }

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

        #region IDriveInfo Members

        /// <summary>
        /// Indicates the amount of available free space on a drive, in bytes.
        /// </summary>
        public long AvailableFreeSpace
        {
            get;
            private set;
        }

        /// <summary>
        /// Retrieves the name of the file system, such as NTFS or FAT32.
        /// </summary>
        public string DriveFormat
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the drive type, such as CD-ROM, removable, network, or fixed.
        /// </summary>
        public System.IO.DriveType DriveType
        {
            get;
            private set;
        }

        /// <summary>
        /// Indicates whether a drive is ready. For example, it indicates whether a CD is in a CD drive or whether a drive is formatted.
        /// </summary>
        public bool IsReady
        {
            get;
            private set;
        }

        /// <summary>
        /// Indicates the total amount of free space available on a drive, in bytes.
        /// </summary>
        public long TotalFreeSpace
        {
            get;
            private set;
        }

        /// <summary>
        /// Indicates the total size of storage space on a drive, in bytes.
        /// </summary>
        public long TotalSize
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the label of a drive.
        /// </summary>
        public string VolumeLabel
        {
            get;
            private set;
        }

        /// <summary>
        /// Enumerates the subdirectories of the specified directory.
        /// </summary>
        public IEnumerable<IDirectoryInfo> EnumerateDirectories()
        {
            // The drive path is passed as a one-element address; the browser does the filtering
            // and recursion.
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
        /// Keeps only directory entries and wraps them; files and other item kinds are silently
        /// dropped. The result is lazy, so wrappers are built as the caller iterates.
        /// </summary>
        public System.Collections.Generic.IEnumerable<IDirectoryInfo> Enumerate(System.Collections.Generic.IEnumerable<LocationItemInfo> items)
        {
            // Children listed from a drive get no parent, unlike those listed from a directory.
            return items.Where((LocationItemInfo item) => { return item is Jalderia.ObjectModel.ComputerEnvironment.DirectoryInfo; }).Select<LocationItemInfo, FSDirectoryInfo>((LocationItemInfo item) => { return new FSDirectoryInfo(item as Jalderia.ObjectModel.ComputerEnvironment.DirectoryInfo, this.LocationBrowser); });
        }
        #endregion
    }
}
