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
