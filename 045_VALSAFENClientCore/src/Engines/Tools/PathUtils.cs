using System;
using System.IO;

namespace VALSAFEN.Client.Core.Engines.Tools
{
    /// <summary>
    /// Path checks by the kind of drive a path lies on.
    /// </summary>
    public static class PathUtils
    {
        public static bool IsLocal(this string path)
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
        /// A path on a drive letter that is mapped to a network share.
        /// </summary>
        public static bool IsMapped(string path)
        {
            return !string.IsNullOrEmpty(path) && !IsUnc(path) && GetDriveType(path) == DriveType.Network;
        }

        /// <summary>
        /// Whether the folder can be listed now.
        /// </summary>
        public static bool CanAccessFolder(string path)
        {
            try
            {
                AccessFolder(path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Lists the folder, so that a folder that cannot be reached throws its error.
        /// </summary>
        public static void AccessFolder(string path)
        {
            using (var entries = Directory.EnumerateFileSystemEntries(path).GetEnumerator())
            {
                entries.MoveNext();
            }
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
