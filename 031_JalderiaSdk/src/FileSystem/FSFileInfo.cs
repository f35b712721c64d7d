namespace Jalderia.Sdk.FileSystem
{
    using System;
    using System.IO;
    using Jalderia.ObjectModel.ComputerEnvironment;
    using DirectoryInfo = Jalderia.ObjectModel.ComputerEnvironment.DirectoryInfo;
    
    /// <summary>
    /// A file wrapper that takes its data from a DirectoryInfo entry; only the copied properties
    /// work, and the other members throw.
    /// </summary>
    public sealed class FSFileInfo : IFileInfo
    {
        #region Constructors

        /// <summary>
        /// Every field is copied from the given entry at construction and never refreshed; the
        /// parent is stored as Directory.
        /// </summary>
        public FSFileInfo(DirectoryInfo directoryInfo, ILocationBrowser locationBrowser, IDirectoryInfo parent)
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

            // Derived from the path: "C:\\logs\\a.txt" gives ".txt", and a path with no dot gives
            // an empty string.
            this.Extension = System.IO.Path.GetExtension(directoryInfo.Path);

            // The parent is held as Directory, since this type has no Parent member.
            this.Directory = parent;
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
        /// Moves a file or a directory and its contents to a new location.
        /// </summary>
        /// <param name="destFileName">The path to move the file or directory to.</param>
        public void MoveTo(string destFileName)
        {
            // Throws NotImplementedException; there is no rename support for files.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Deletes a file or directory.
        /// </summary>
        public void Delete(bool recursive)
        {
            // Throws NotImplementedException; there is no delete support for files.
            throw new NotImplementedException();
        }

        #endregion

        #region IFileInfo Members

        /// <summary>
        /// Gets the size, in bytes, of the current file.
        /// </summary>
        public long Length
        {
            // Both accessors throw, so even reading Length fails.
            get { throw new NotImplementedException(); }
 	        private set { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Gets an instance of the parent directory.
        /// </summary>
        public IDirectoryInfo Directory
        {
            get;
            private set;
        }

        /// <summary>
        /// Creates a System.IO.Stream.
        /// </summary>
        public System.IO.Stream GetStream()
        {
            // Throws NotImplementedException; file content cannot be read through this type.
            throw new NotImplementedException();
        }

        #endregion
    }
}
