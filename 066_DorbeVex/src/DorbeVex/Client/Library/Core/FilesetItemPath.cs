/*
 * Splits a path into segment names and walks a FilesetItem tree from its root along them. Find
 * requires every segment to exist, FindClosest stops at the deepest existing one, and FindOrCreate
 * adds the missing nodes.
 */
using System;
using System.IO;

namespace DorbeVex.Client.Library.Core
{
    internal class FilesetItemPath
    {
        private readonly bool unc;
        private readonly string[] entryNames;
        private readonly int entryLast;

        public FilesetItemPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException("path");

            // A leading \\ marks a UNC path. Splitting drops empty parts, so \\server\share
            // becomes [server, share] and a path made only of separators is rejected.
            this.unc = path.StartsWith(@"\\", StringComparison.Ordinal);
            this.entryNames = path.Split(dirSeparators, StringSplitOptions.RemoveEmptyEntries);

            if (this.entryNames.Length == 0)
                throw new ArgumentException("Path contains no valid names.");

            this.entryLast = (this.entryNames.Length - 1);
        }

        private static readonly char[] dirSeparators = new[] { Path.DirectorySeparatorChar };

        public FilesetItem Find(FilesetItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            // The index starts at -1 and is incremented before each lookup. A walk that reaches no
            // node beyond the start gives null.
            FilesetItem result = FindRecursive(item, -1, this.entryLast + 1);

            if (result != item)
                return result;

            return null;
        }

        private FilesetItem FindRecursive(FilesetItem item, int index, int length)
        {
            if ((index += 1) == length || item == null)
                return item;

            FilesetItem next = item.Get(entryNames[index]);

            if (next != null)
                return FindRecursive(next, index, length);

            return null;
        }

        public FilesetItem FindClosest(FilesetItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            // With C:\a in the tree, C:\a\b\c yields node a; if even C: is missing, the walk ends
            // on the root and null is returned.
            FilesetItem result = FindClosestRecursive(item, -1, this.entryLast + 1);

            if (result != item)
                return result;

            return null;
        }

        private FilesetItem FindClosestRecursive(FilesetItem item, int index, int length)
        {
            if ((index += 1) == length || item == null)
                return item;

            FilesetItem next = item.Get(entryNames[index]);

            if (next != null)
                return FindClosestRecursive(next, index, length);

            return item;
        }


        public FilesetItem FindOrCreate(FilesetItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            return FindOrCreateRecursive(item, -1, this.entryLast + 1);
        }

        private FilesetItem FindOrCreateRecursive(FilesetItem item, int index, int entryLast)
        {
            if ((index += 1) == entryLast)
                return item;

            FilesetItem next = item.Get(entryNames[index]);

            if (next == null)
            {
                next = item.New(entryNames[index]);
                // Each created node records the path's UNC flag, which Path uses only on the
                // root's direct child.
                next.IsUnc = this.unc;
            }

            return FindOrCreateRecursive(next, index, entryLast);
        }

    }
}
