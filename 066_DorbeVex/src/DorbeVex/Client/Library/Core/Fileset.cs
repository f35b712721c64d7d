/*
 * Keeps a tree of path segments in which each node is marked included (True), excluded (False) or
 * unset (Null). Whether a path is covered is decided by the deepest existing node along it.
 * Include and Exclude walk and grow the tree through FilesetItemPath. Setting a node's state
 * discards everything beneath it, so a later call on an ancestor overrides earlier calls on its
 * descendants. The extension methods build new sets from the includes of two sets.
 */
using System.Collections.Generic;
using System.IO;
using System;
namespace DorbeVex.Client.Library.Core
{
    public class Fileset
    {
        /// <summary>
        /// Root node; only its descendants count for IsEmpty and GetPaths, never its own state.
        /// </summary>
        private readonly FilesetItem fileset = new FilesetItem(FilesetEntriesProvider.RootKey, null);

        public Fileset()
        {
        }

        public bool IsEmpty
        {
            get { return !fileset.HasCheckedChildren(); }
        }

        /// <summary>
        /// Returns the include paths at or below the node that exactly matches path, or an empty
        /// list when no such node exists; unlike IsIncluded it does not fall back to an ancestor.
        /// </summary>
        public List<string> GetIncludes(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException("path");

            return ToPathList(new FilesetItemPath(path).Find(this.fileset));
        }

        public List<string> GetIncludes()
        {
            return ToPathList(fileset);
        }

        private List<string> ToPathList(FilesetItem closest)
        {
            if (closest != null)
                return closest.GetPaths(NBool.True);

            return new List<string>();
        }

        public List<string> GetExcludes(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException("path");

            return ToExcludedPathList(new FilesetItemPath(path).Find(this.fileset));
        }

        public List<string> GetExcludes()
        {
            return ToExcludedPathList(fileset);
        }

        private List<string> ToExcludedPathList(FilesetItem closest)
        {
            if (closest != null)
                return closest.GetPaths(NBool.False);

            return new List<string>();
        }

        public void Include(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException("path");

            FilesetItemPath fpath = new FilesetItemPath(path);
            FilesetItem closest = fpath.FindClosest(this.fileset);

            // if found closest path is included - there is no need in new path
            if (closest == null || closest.CheckState != NBool.True)
            {
                // Reached only when no ancestor or the node itself is included, so after
                // Include(@"C:\a"), Include(@"C:\a\b") changes nothing. Otherwise the node is
                // created, with new nodes inheriting their parent's state, and set True, which
                // also drops any excludes beneath it.
                FilesetItem r = fpath.FindOrCreate(this.fileset);
                r.CheckState = NBool.True;
            }
        }

        public void Exclude(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException("path");

            FilesetItemPath fpath = new FilesetItemPath(path);
            FilesetItem closest = fpath.FindClosest(this.fileset);

            // if found closest wasn't excluded - we should exclude path
            // if found closest is the path itself - we should set state null
            if (closest != null && closest.CheckState == NBool.True)
            {
                // Excluding only matters under an included node. After Include(@"C:\a"),
                // Exclude(@"C:\a\b\c") creates b (inheriting True) and c, then marks c False.
                // Exclude(@"C:\a") instead finds a itself and resets it to Null, removing it and
                // its subtree from the includes.
                FilesetItem r = fpath.FindOrCreate(this.fileset);
                r.CheckState = (closest == r ? NBool.Null : NBool.False);
            }
        }

        public bool IsIncluded(string path)
        {
            // Decided by the deepest existing node on the path, so C:\a\b\x counts as included
            // when C:\a is included; a path outside the tree gives false.
            FilesetItem fileSetItem = GetClosestTo(path);

            return fileSetItem != null && fileSetItem.CheckState == NBool.True;
        }

        public bool IsExcluded(string path)
        {
            FilesetItem fileSetItem = GetClosestTo(path);

            return fileSetItem != null && fileSetItem.CheckState == NBool.False;
        }

        public FilesetItem GetRoot(string path)
        {
            if (!String.IsNullOrEmpty(path))
                return (new FilesetItemPath(path)).Find(this.fileset);

            return null;
        }

        public FilesetItem GetClosestTo(string path)
        {
            if (!String.IsNullOrEmpty(path))
                return (new FilesetItemPath(path)).FindClosest(this.fileset);

            return null;
        }
    }

    public static class FilesetExtensions
    {
        /// <summary>
        /// Keeps each include from one set that falls inside an include of the other set. Of the
        /// two matching paths, the longer one is kept.
        /// </summary>
        public static Fileset Intersect(this Fileset me, Fileset other)
        {
            if (other == null)
                throw new ArgumentNullException("other");

            Fileset result = new Fileset();

            // Both directions are needed because the narrower include may sit in either set. For
            // example, an include C:\data\docs of other, whose closest node in me is the included
            // C:\data, yields C:\data\docs.
            foreach (string path in IterateInclude(me, other))
                result.Include(path);

            foreach (string path in IterateInclude(other, me))
                result.Include(path);

            return result;
        }

        private static IEnumerable<string> IterateInclude(Fileset a, Fileset b)
        {
            foreach (string path in a.GetIncludes())
            {
                FilesetItem closest = b.GetClosestTo(path);

                if (closest != null && closest.CheckState == NBool.True)
                {

                    string closestPath = closest.Path;
                    string matchedPath = closestPath.Length > path.Length ? closestPath : path;

                    yield return matchedPath;
                }
            }
        }

        public static Fileset Except(this Fileset me, Fileset other)
        {
            if (other == null)
                throw new ArgumentNullException("other");

            Fileset result = new Fileset();

            // Whole include paths are kept or dropped with no partial subtraction: me's include
            // C:\a\b is dropped when other includes C:\a.
            foreach (string path in me.GetIncludes())
            {
                if (!other.IsIncluded(path))
                    result.Include(path);
            }

            return result;
        }
    }
}
