using System;
using System.IO;

namespace VALSAFEN.Client.Core.Engines.Tools
{
    /// <summary>
    /// Path checks by the kind of drive a path lies on.
    /// </summary>
    public static class PathUtils
    {
        public static bool IsLocal(string path)
        {
            return GetDriveType(path) == DriveType.Fixed;
        }

        public static bool IsRemovable(string path)
        {
            return GetDriveType(path) == DriveType.Removable;
        }

        /// <summary>
        /// A network path such as "\\server\share".
        /// </summary>
        public static bool IsUnc(string path)
        {
            return path.IsUnc();
        }

        /// <summary>
        /// A bare drive such as "D:", without the separator that makes it the drive root.
        /// </summary>
        public static bool IsDriveWithColon(string path)
        {
            return path != null && path.Length == 2 && char.IsLetter(path[0]) && path[1] == ':';
        }

        /// <summary>
        /// Whether the folder can be listed with the current rights (a share that needs a logon
        /// cannot).
        /// </summary>
        public static bool CanAccessFolder(string path)
        {
            try
            {
                using (var entries = Directory.EnumerateFileSystemEntries(path).GetEnumerator())
                {
                    entries.MoveNext();
                }
                return true;
            }
            catch (Exception) { return false; }
        }

        private static DriveType GetDriveType(string path)
        {
            try
            {
                var root = Path.GetPathRoot(path);
                if (string.IsNullOrEmpty(root) || root.StartsWith(@"\\", StringComparison.Ordinal)) { return DriveType.Network; }
                return new DriveInfo(root).DriveType;
            }
            catch (ArgumentException) { return DriveType.Unknown; }
            catch (IOException) { return DriveType.Unknown; }
        }
    }
}
