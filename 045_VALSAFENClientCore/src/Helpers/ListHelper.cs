using System.Collections.Generic;

namespace VALSAFEN.Client.Core.Helpers
{
    public static class ListHelper
    {
        /// <summary>
        /// Splits items into consecutive slices of at most size items, in order; the last slice
        /// holds the rest.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> Slice<T>(this IEnumerable<T> items, int size)
        {
            var slice = new List<T>(size);
            foreach (var item in items)
            {
                slice.Add(item);
                if (slice.Count == size)
                {
                    yield return slice;
                    slice = new List<T>(size);
                }
            }

            if (slice.Count > 0)
            {
                yield return slice;
            }
        }
    }
}
