using System;
using System.IO;

namespace Jalderia.Common
{
    /// <summary>
    /// Represents a disk drive in machine-independent fashion
    /// </summary>
    [Serializable]
    public struct JalderiaDriveInfo
    {
#region Construction
        /// <summary>
        /// Copies every value at construction, so the struct keeps a snapshot that can be
        /// serialized and read on another machine without touching the drive again.
        /// </summary>
        public JalderiaDriveInfo( DriveInfo driveInfo )
        {
            // Reading the size and label properties of a drive that is not ready throws
            // IOException, so this constructor fails on such a drive before isReady is ever
            // stored.
            this.availableFreeSpace = driveInfo.AvailableFreeSpace;
            this.driveFormat = driveInfo.DriveFormat;
            this.driveType = driveInfo.DriveType;
            this.isReady = driveInfo.IsReady;
            this.name = driveInfo.Name;
            this.totalFreeSpace = driveInfo.TotalFreeSpace;
            this.totalSize = driveInfo.TotalSize;
            this.volumeLabel = driveInfo.VolumeLabel;
        }
#endregion // Construction
#region Data
        public long availableFreeSpace;
        public string driveFormat;
        public DriveType driveType;
        public bool isReady;
        public string name;
        public long totalFreeSpace;
        public long totalSize;
        public string volumeLabel;
#endregion // Data
    }
}
