using System;
using System.Collections.Generic;

namespace VALSAFEN.Client.Core.Domain.FileTree
{
    /// <summary>
    /// Orders and matches (is-folder, name) keys: by name as the Finder does
    /// (<see cref="MacFinderNamesComparer"/>), then folders before files of the same name.
    /// </summary>
    public class MacFinderNameIsFolderTupleComparer : IComparer<Tuple<bool, string>>, IEqualityComparer<Tuple<bool, string>>
    {
        private static readonly MacFinderNameIsFolderTupleComparer comparer = new MacFinderNameIsFolderTupleComparer();

        private MacFinderNameIsFolderTupleComparer() { }

        public static MacFinderNameIsFolderTupleComparer Comparer { get { return comparer; } }

        public int Compare(Tuple<bool, string> x, Tuple<bool, string> y)
        {
            if (ReferenceEquals(x, y))
                return 0;
            if (x == null)
                return 1;
            if (y == null)
                return -1;

            var result = MacFinderNamesComparer.Comparer.Compare(x.Item2, y.Item2);
            if (result != 0)
                return result;

            return y.Item1.CompareTo(x.Item1);
        }

        public int Compare(bool xIsFolder, string xName, bool yIsFolder, string yName)
        {
            return Compare(Tuple.Create(xIsFolder, xName), Tuple.Create(yIsFolder, yName));
        }

        public bool Equals(Tuple<bool, string> x, Tuple<bool, string> y)
        {
            return Compare(x, y) == 0;
        }

        public int GetHashCode(Tuple<bool, string> obj)
        {
            return MacFinderNamesComparer.Comparer.GetHashCode(obj.Item2) ^ obj.Item1.GetHashCode();
        }
    }
}
