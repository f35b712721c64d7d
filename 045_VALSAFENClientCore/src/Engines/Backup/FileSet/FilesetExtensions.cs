/*
 * Builds new Fileset trees from two existing ones. Union creates an empty Fileset and replays the
 * inclusions of both sides, then the exclusions of both sides. Every inclusion is added through
 * IncludeFolder with live protection off. Except keeps only the inclusions of the first set that
 * the second does not already cover. The private iterators compare each path with the deepest node
 * the other set holds on that path. When that node has the matching state, they yield whichever of
 * the two paths is shorter.
 */
using System;
using System.Collections.Generic;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Backup.FileSet
{
    public static class FilesetExtensions
    {
        public static Fileset Union(this Fileset me, Fileset other)
        {
            if (other == null)
            {
                throw new ArgumentNullException(nameof(other));
            }
            Fileset union = new Fileset();
            // Each side is checked against the other, so an inclusion found only in other still
            // reaches the result.
            foreach (string inclusion in UnionInclusions(me, other)) 
            {
                union.IncludeFolder(inclusion, false);
            }
            foreach (string inclusion in UnionInclusions(other, me))
            {
                union.IncludeFolder(inclusion, false);
            }
            // Exclusions come after all inclusions because Exclude does nothing for a path that
            // has no existing ancestor-or-self node in the tree.
            foreach (string exclusion in UnionExclusions(me, other))
            {
                union.Exclude(exclusion);
            }
            foreach (string exclusion in UnionExclusions(other, me))
            {
                union.Exclude(exclusion);
            }
            return union;
        }

        private static IEnumerable<string> UnionInclusions(Fileset first, Fileset second)
        {
            foreach (string path in first.GetInclusions())
            {
                // FindTop returns a node on the path itself, so its Path is a prefix of path. For
                // example, if first includes C:\a\b and second includes C:\a, the yielded path is
                // C:\a.
                var firstParentInclusion = second.FindTop(path);
                if (firstParentInclusion != null && firstParentInclusion.State == NBool.True)
                {
                    string entryPath = firstParentInclusion.Path;
                    yield return entryPath.Length < path.Length ? entryPath : path; // выбирается меньшая из двух
                }
                else
                {
                    yield return path;
                }
            }
        }

        private static IEnumerable<string> UnionExclusions(Fileset first, Fileset second)
        {
            foreach (string path in first.GetExclusions())
            {
                // The node must be excluded here, mirroring the inclusion check, so a broader
                // exclusion in the other set replaces a narrower one.
                var firstParentInclusion = second.FindTop(path);
                if (firstParentInclusion != null && firstParentInclusion.State == NBool.False)
                {
                    string entryPath = firstParentInclusion.Path;
                    yield return entryPath.Length < path.Length ? entryPath : path; // выбирается меньшая из двух
                }
                else
                {
                    yield return path;
                }
            }
        }

        public static Fileset Except(this Fileset me, Fileset other)
        {
            if (other == null)
            {
                throw new ArgumentNullException(nameof(other));
            }
            Fileset except = new Fileset();
            foreach (string inclusion in me.GetInclusions())
            {
                // Includes climbs from the deepest node until it finds one with a state. An
                // inclusion of C:\a\b is dropped when other includes C:\a, but is kept when other
                // excludes C:\a\b or anything between.
                if (!other.Includes(inclusion))
                {
                    except.IncludeFolder(inclusion, false);
                }
            }

            // excludes not implemented, because I don't see how it possibly could affect the result
            // generally all excludes should be ignored since if they are provided by user it should be the only thing
            // written in the Fileset filters file
            return except;
        }
    }
}
