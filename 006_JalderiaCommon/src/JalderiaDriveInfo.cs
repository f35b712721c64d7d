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
            // IOException, so those values are read only when the drive is ready.
            bool ready = driveInfo.IsReady;
            this.availableFreeSpace = ready ? driveInfo.AvailableFreeSpace : 0;
            this.driveFormat = ready ? driveInfo.DriveFormat : null;
            this.driveType = driveInfo.DriveType;
            this.isReady = ready;
            this.name = driveInfo.Name;
            this.totalFreeSpace = ready ? driveInfo.TotalFreeSpace : 0;
            this.totalSize = ready ? driveInfo.TotalSize : 0;
            this.volumeLabel = ready ? driveInfo.VolumeLabel : null;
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
