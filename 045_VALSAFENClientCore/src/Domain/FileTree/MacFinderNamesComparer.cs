using System;
using System.Collections.Generic;

namespace VALSAFEN.Client.Core.Domain.FileTree
{
    /// <summary>
    /// Compares strings in the way how MacOS Finder do it
    /// </summary>
    public class MacFinderNamesComparer : IComparer<string>, IEqualityComparer<string>
    {
        /// <summary>
        /// Single shared instance; the constructor is private so callers use Comparer.
        /// </summary>
        private static MacFinderNamesComparer comparer = new MacFinderNamesComparer();

        private MacFinderNamesComparer() { }
        public static MacFinderNamesComparer Comparer { get { return comparer; } }

        /// <summary>
        /// Compares strings case insensitive, if there is no difference case sensitive comparison is used
        /// </summary>
        public int Compare(string x, string y)
        {
            // Two nulls, or the same reference, are equal; a null sorts after any non-null string.
            if (x == y)
                return 0;
            if (x == null)
                return 1;
            if (y == null)
                return -1;

            // Case-insensitive order comes first, so "a" and "B" sort as a, B; only names that
            // differ just by case fall to ordinal, where "A" comes before "a".
            var result = StringComparer.OrdinalIgnoreCase.Compare(x, y);
            if (result != 0)
                return result;

            return StringComparer.Ordinal.Compare(x, y);
        }

        public bool Equals(string x, string y)
        {
            return this.Compare(x, y) == 0;
        }

        public int GetHashCode(string obj)
        {
            // Equals returns true only for identical strings, so the case-sensitive hash stays
            // consistent with it.
            return obj.GetHashCode();
        }
    }
}
