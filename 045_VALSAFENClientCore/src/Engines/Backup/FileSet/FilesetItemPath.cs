/*
 * Splits a path into segment names and walks a FilesetItem tree segment by segment from a given
 * root. Find returns the exact node or null, FindTop returns the deepest existing node on the
 * path, and FindOrCreate adds any missing nodes. Find and FindTop report a result equal to the
 * root as null, so a path that has no segments matches nothing. Leading separators of UNC and
 * Unix-root paths stay attached to the first segment, so that node's name carries them.
 */
using System;
using System.IO;

namespace VALSAFEN.Client.Core.Engines.Backup.FileSet
{
    internal class FilesetItemPath
    {
        private static readonly char[] Separator = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
        private static readonly string DoubleSeparator = $"{Path.DirectorySeparatorChar}{Path.DirectorySeparatorChar}";

        private readonly string[] _subPathes;
        private readonly int _tail;

        public FilesetItemPath(string path)
        {
            Guard.AgainstNullOrEmpty(path, nameof(path));

            // Either separator character splits the path, and repeated separators leave no empty
            // segment names.
            _subPathes = path.Split(Separator, StringSplitOptions.RemoveEmptyEntries);
            // For example, "\\server\share\dir" splits to "server", "share", "dir", and the first
            // segment becomes "\\server".
            if (_subPathes.Length != 0 && path.StartsWith(DoubleSeparator, StringComparison.Ordinal)) // для UNC путей
            {
                _subPathes[0] = $"{DoubleSeparator}{_subPathes[0]}";
            }
            // A path from the root of a Unix file system (Mono here) keeps its leading separator
            // the same way, so the rebuilt path is the stored one.
            else if (_subPathes.Length != 0 && Path.DirectorySeparatorChar == '/' && path[0] == '/')
            {
                _subPathes[0] = "/" + _subPathes[0];
            }
            // A path made only of separators yields no segments and a _tail of -1, so every walk
            // stops at the root itself.
            _tail = _subPathes.Length - 1;
        }

        public FilesetItem Find(FilesetItem root)
        {
            Guard.AgainstNull(root, nameof(root));
            FilesetItem item = Find(root, -1, _tail + 1);
            return item == root ? null : item;
        }

        /// <summary>
        /// pos starts at -1 and is pre-incremented, so the first call reads segment 0. The
        /// recursion goes one level per segment and returns null as soon as a segment is missing.
        /// </summary>
        private FilesetItem Find(FilesetItem current, int pos, int end)
        {
            if (++pos == end || current == null)
            {
                return current;
            }
            FilesetItem entry = current.Get(_subPathes[pos]);
            return entry != null ? Find(entry, pos, end) : null;
        }

        public FilesetItem FindTop(FilesetItem root)
        {
            Guard.AgainstNull(root, nameof(root));
            FilesetItem item = FindTop(root, -1, _tail + 1);
            return item == root ? null : item;
        }

        private FilesetItem FindTop(FilesetItem current, int pos, int end)
        {
            if (++pos == end || current == null)
            {
                return current;
            }
            FilesetItem entry = current.Get(_subPathes[pos]);
            // Falls back to the current node when the next segment is missing, which yields the
            // deepest existing ancestor-or-self.
            return entry != null ? FindTop(entry, pos, end) : current;
        }

        public FilesetItem FindOrCreate(FilesetItem root)
        {
            Guard.AgainstNull(root, nameof(root));
            // Unlike Find and FindTop, this returns the root itself when the path has no segments.
            return FindOrCreate(root, -1, _tail + 1);
        }

        private FilesetItem FindOrCreate(FilesetItem current, int pos, int end)
        {
            if (++pos == end)
            {
                return current;
            }
            FilesetItem entry = current.Get(_subPathes[pos]);
            if (entry == null)
            {
                // New places each created node under the node just reached, so a missing chain is
                // built top down.
                entry = current.New(_subPathes[pos]);
            }
            return FindOrCreate(entry, pos, end);
        }
    }
}
