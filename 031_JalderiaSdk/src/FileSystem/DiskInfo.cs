namespace Jalderia.Sdk.FileSystem
{
    /// <summary>
    /// Represents disk information.
    /// </summary>
    public class DiskInfo
    {
        /// <summary>
        /// Gets the size, in bytes, of the drive.
        /// </summary>
        public long Capacity { get; internal set; }

        /// <summary>
        /// Gets the root directory of the drive
        /// </summary>
        public string DiskPath { get; internal set; }

        /// <summary>
        /// Gets the amount of available free space on a drive, in bytes.
        /// </summary>
        public long FreeSpace { get; internal set; }
    }
}
