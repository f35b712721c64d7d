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

        public static bool IsCd(string path)
        {
            return GetDriveType(path) == DriveType.CDRom;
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

        // Characters Windows refuses in a path, besides control characters; ':' only after a drive letter.
        private static readonly char[] InvalidPathChars = { '<', '>', '"', '|', '?', '*' };

        private static bool IsInvalidPathChar(string path, int index)
        {
            var c = path[index];
            return c < 32 || Array.IndexOf(InvalidPathChars, c) >= 0 || (c == ':' && index != 1);
        }

        /// <summary>
        /// True when the path holds no character that a Windows path may not hold.
        /// </summary>
        public static bool IsValidPath(string path)
        {
            for (var i = 0; i < path.Length; i++)
            {
                if (IsInvalidPathChar(path, i)) { return false; }
            }
            return true;
        }

        /// <summary>
        /// The path with each character a Windows path may not hold replaced by replacement.
        /// </summary>
        public static string GetLegalPath(string path, char replacement)
        {
            var chars = path.ToCharArray();
            for (var i = 0; i < chars.Length; i++)
            {
                if (IsInvalidPathChar(path, i)) { chars[i] = replacement; }
            }
            return new string(chars);
        }

        /// <summary>
        /// The path with each character a Windows path may not hold written as its character code, e.g. "a?b" gives "a63b".
        /// </summary>
        public static string GetLegalPathWithConvertingOfInvalidCharsToDigits(string path)
        {
            var sb = new System.Text.StringBuilder(path.Length);
            for (var i = 0; i < path.Length; i++)
            {
                if (IsInvalidPathChar(path, i)) { sb.Append((int)path[i]); } else { sb.Append(path[i]); }
            }
            return sb.ToString();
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
