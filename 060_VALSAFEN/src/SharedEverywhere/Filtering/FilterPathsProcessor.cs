/*
 * Decides whether a path passes a list of wildcard masks. Filter trims any trailing separator from
 * the path, tests it against each mask with a pooled WildcardMatcher, and returns the result for
 * Match or its negation for any other method. Skip, and the shared Empty instance, pass every
 * path.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace VALSAFEN.SharedEverywhere.Filtering
{
    public class FilterPathsProcessor : IFilterPathsProcessor
    {
        private static readonly EmptyFilterPathsProcessor _empty = new();
        private readonly FilterMethods _filterMethod;
        private readonly string[] _masks;
        private readonly char _directorySeparator;
        /// <summary>
        /// Pool of matchers. A matcher is taken out while one IsMatch call sets its pattern and
        /// runs, so concurrent Filter calls never share one.
        /// </summary>
        private readonly ConcurrentBag<WildcardMatcher> _matchers = new();

        public FilterPathsProcessor(IEnumerable<string> masks, FilterMethods filterMethod)
        {
            _filterMethod = filterMethod;
            _directorySeparator = Path.DirectorySeparatorChar;
            // Masks are trimmed, deduplicated and stripped of empty entries. With no masks left,
            // Match rejects every path and NotMatch accepts every path.
            _masks = masks.Select(item => item.Trim())
                          .Distinct()
                          .Where(item => item != string.Empty)
                          .ToArray();
        }

        public static IFilterPathsProcessor Empty => _empty;

        public FilterMethods FilterMethod => _filterMethod;

        // REF: https://stackoverflow.com/questions/4964544/c-sharp-object-pool

        private WildcardMatcher CatchMatcher()
        {
            // Try to reuse an object from the collection.
            if (!_matchers.TryTake(out var matcher))
            {
                matcher = new WildcardMatcher();
            }
            return matcher;
        }

        private void ReleaseMatcher(WildcardMatcher matcher)
        {
            _matchers.Add(matcher);
        }

        private bool IsMatch(string physicalPath, string mask)
        {
            var matcher = CatchMatcher();
            try
            {
                // The mask loses its trailing separator just as the path does in Filter, so a mask
                // D:\data\ still matches the path D:\data.
                matcher.Pattern = TrimTrailingSeparator(mask);
                return matcher.IsMatch(physicalPath);
            }
            finally
            {
                ReleaseMatcher(matcher);
            }
        }

        private string TrimTrailingSeparator(string path)
        {
            // Three-character paths such as a drive root keep their separator. Longer ones lose
            // every trailing separator, so D:\data\\ becomes D:\data.
            if (path.Length == 3) // C:\
            {
                return path;
            }
            return path.TrimEnd(_directorySeparator);
        }

        public bool Filter(string physicalPath)
        {
            if (FilterMethod == FilterMethods.Skip)
            {
                return true;
            }

            physicalPath = TrimTrailingSeparator(physicalPath);
            // Any stops at the first matching mask.
            var matched = _masks.Any(mask => IsMatch(physicalPath, mask));

            if (FilterMethod != FilterMethods.Match)
            {
                return !matched;
            }
            return matched;
        }

        public class EmptyFilterPathsProcessor : IFilterPathsProcessor
        {
            public FilterMethods FilterMethod => FilterMethods.Skip;
            public bool Filter(string physicalPath)
            {
                return true;
            }
        }
    }
}
