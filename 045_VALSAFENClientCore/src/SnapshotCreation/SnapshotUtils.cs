using System;
using System.IO;

namespace VALSAFEN.Client.Core.SnapshotCreation
{
    /// <summary>
    /// Checks for the temporary snapshot copies of files.
    /// </summary>
    public static class SnapshotUtils
    {
        /// <summary>
        /// True when the drive of the folder has more free space than the size; a drive whose free
        /// space cannot be read does not stop the copy.
        /// </summary>
        public static bool HasEnoughDiskSpace(string folder, long size)
        {
            try
            {
                var root = Path.GetPathRoot(Path.GetFullPath(folder));
                if (string.IsNullOrEmpty(root)) { return true; }
                return new DriveInfo(root).AvailableFreeSpace > size;
            }
            catch (ArgumentException) { return true; }
            catch (IOException) { return true; }
        }
    }
}
