using System;
using System.Collections.Generic;


namespace VALSAFEN.Client.Core.Engines.Tools
{
    /// <summary>
    /// Which file system roots the operating system still serves. Each root is asked once per instance
    /// and the answer is kept.
    /// </summary>
    public sealed class FileSystemRoots
    {
        private const string UncPrefix = @"\\";
        private const char Separator = '\\';
        private const char VolumeSeparator = ':';

        private readonly Func<string, bool> _isReadable;
        /// <summary>
        /// The cache uses the key comparer, so "c:\" and "C:\" share one answer.
        /// </summary>
        private readonly Dictionary<string, bool> _answers = new Dictionary<string, bool>(PathKeyNormalizer.KeyComparer);

        /// <param name="isReadable">
        /// Decides whether a root can be read right now; by default whether it exists as a directory.
        /// </param>
        public FileSystemRoots(Func<string, bool> isReadable = null)
        {
            _isReadable = isReadable ?? IsDirectory;
        }

        /// <summary>Whether <paramref name="path"/> lies under a readable root right now.</summary>
        public bool AreUsable(string path)
        {
            var root = RootOf(path);

            // A path without a root of its own cannot be checked and is treated as usable.
            if (root == null)
            {
                return true;
            }

            if (_answers.TryGetValue(root, out var answer))
            {
                return answer;
            }

            // The first answer for each root is kept for the life of the instance; a drive that
            // comes back later is not seen until a new instance is made.
            answer = _isReadable(root);
            _answers[root] = answer;

            return answer;
        }

        /// <summary>
        /// The file system root of a path — <c>C:\</c>, <c>\\HOST\SHARE</c>.
        /// </summary>
        /// <remarks>
        /// The root of a UNC path is its share. Null for a path that names no root of its own.
        /// </remarks>
        public static string RootOf(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            if (path.StartsWith(UncPrefix, StringComparison.Ordinal))
            {
                // \\HOST\SHARE\...: the share alone names the root — a bare \\HOST names none.
                var share = path.IndexOf(Separator, UncPrefix.Length);
                if (share < 0)
                {
                    return null;
                }

                var folder = path.IndexOf(Separator, share + 1);
                // "\\host\share\a" gives "\\host\share", and "\\host\share" is returned whole.
                return folder < 0 ? path : path.Substring(0, folder);
            }

            var volume = path.IndexOf(VolumeSeparator);
            // "D:\x\y" gives "D:\"; the separator is added so the root is a directory, not the
            // drive's current folder.
            return volume < 0 ? null : path.Substring(0, volume + 1) + Separator;
        }

        private static bool IsDirectory(string root)
        {
            try
            {
                return Alphaleonis.Win32.Filesystem.Directory.Exists(root);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
