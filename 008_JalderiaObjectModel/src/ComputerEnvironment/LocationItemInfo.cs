/*
 * Serializable, field-based snapshots of file-system locations: drive, directory and network
 * entries share a name, path and child count from the abstract base. The drive and directory types
 * copy values from the matching System.IO object once, in their constructors, so a snapshot does
 * not follow later changes on disk. The network type has no constructor and is filled through its
 * public fields. Neither constructor sets ChildCount, so it stays 0 unless a caller assigns it.
 */
using System;
using System.IO;

namespace Jalderia.ObjectModel.ComputerEnvironment
{
    // ------------------------------------------------------------------------------
    [Serializable]
    public abstract class LocationItemInfo
    {
        #region Properties

        public String Name;
        public String Path;
        public Int32 ChildCount;

        #endregion Properties

        #region Constructors

        protected LocationItemInfo()
        {
        }

        #endregion Constructors
    }

    // ------------------------------------------------------------------------------
    [Serializable]
    public class DriveInfo : LocationItemInfo
    {
        #region Properties

        public Int64 AvailableFreeSpace;
        public String DriveFormat;
        public System.IO.DriveType DriveType;
        public Boolean IsReady;
        public Int64 TotalFreeSpace;
        public Int64 TotalSize;
        public String VolumeLabel;

        #endregion Properties

        #region Constructors

        /// <summary>
        /// The argument is dereferenced at once, so it must not be null.
        /// </summary>
        public DriveInfo(System.IO.DriveInfo driveInfo)
        {
            this.Name = driveInfo.Name;
            // For a drive root, the directory Name is the root path itself; for a drive such as
            // C:\, both Name and Path are C:\.
            this.Path = driveInfo.RootDirectory.Name;
            this.DriveType = driveInfo.DriveType;
            this.IsReady = driveInfo.IsReady;
            // Space, format and label are read only for a ready drive, because System.IO.DriveInfo
            // throws IOException for those properties when the drive is not ready. For such a
            // drive they keep 0 and null.
            if (this.IsReady)
            {
                this.AvailableFreeSpace = driveInfo.AvailableFreeSpace;
                this.DriveFormat = driveInfo.DriveFormat;
                this.TotalFreeSpace = driveInfo.TotalFreeSpace;
                this.TotalSize = driveInfo.TotalSize;
                this.VolumeLabel = driveInfo.VolumeLabel;
            }
        }

        #endregion Constructors
    }

    // ------------------------------------------------------------------------------
    [Serializable]
    public class DirectoryInfo : LocationItemInfo
    {
        #region Properties

        public System.IO.FileAttributes Attributes;
        public DateTime CreationTime;
        public DateTime CreationTimeUtc;
        public DateTime LastAccessTime;
        public DateTime LastAccessTimeUtc;
        public DateTime LastWriteTime;
        public DateTime LastWriteTimeUtc;

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Name holds the last path segment and Path the full path; for example, Logs and
        /// C:\Data\Logs.
        /// </summary>
        public DirectoryInfo(System.IO.DirectoryInfo dirInfo)
        {
            this.Attributes = dirInfo.Attributes;
            this.CreationTime = dirInfo.CreationTime;
            this.CreationTimeUtc = dirInfo.CreationTimeUtc;
            this.LastAccessTime = dirInfo.LastAccessTime;
            this.LastAccessTimeUtc = dirInfo.LastAccessTimeUtc;
            this.LastWriteTime = dirInfo.LastWriteTime;
            this.LastWriteTimeUtc = dirInfo.LastWriteTimeUtc;
            this.Name = dirInfo.Name;
            this.Path = dirInfo.FullName;
        }

        #endregion Constructors
    }

    // ------------------------------------------------------------------------------
    [Serializable]
    public class NetworkItemInfo : LocationItemInfo
    {
        #region Properties

        public String LocalName;
        public String Comment;
        public bool IsAddressable;
        public NetworkItemType ItemType;

        #endregion Properties
    }
}
