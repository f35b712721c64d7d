/*
 * Extension methods for running an action on each item and for comparing two sequences element by
 * element, where two nulls count as equal and one null as unequal.
 */
namespace Jalderia.Common.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class EnumerableExtensions
    {
        /// <summary>
        /// Runs immediately rather than lazily, visiting items in enumeration order.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> enumeration, Action<T> action)
        {
            foreach (var item in enumeration)
            {
                action(item);
            }
        }

        public static Boolean EnumerableEquals<T,V>(this IEnumerable<T> first, IEnumerable<T> second, Func<T,V> transformAction)
        {
            if (first == null && second == null) return true;
            if (first == null || second == null) return false;
            // Both sides are projected first, so [1,2] and [3,4] with x => x % 2 compare as equal.
            return first.Select(transformAction).SequenceEqual(second.Select(transformAction));
        }

        public static Boolean EnumerableEquals<T>(this IEnumerable<T> first, IEnumerable<T> second, EqualityComparer<T> comparer)
        {
            if (first == null && second == null) return true;
            if (first == null || second == null) return false;
            return first.SequenceEqual(second, comparer);
        }
    }
}
