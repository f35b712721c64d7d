/*
 * Small extension helpers: concatenating an object with more values, emptying a concurrent queue,
 * testing membership in a list, a null-tolerant Any, clearing a DateTime's kind, running an action
 * over a sequence, and drawing a random long from a range.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using VALSAFEN.SharedEverywhere;

namespace System
{
    public static class ToolsExt
    {
        public static string C(this object that, params object[] objects) => string.Concat(new[] { that }.Concat(objects));
        public static void Clear<T>(this ConcurrentQueue<T> that)
        {
            // Dequeues and drops items until the queue reports empty.
            while (that.TryDequeue(out _)) { /* no-op */ }
        }

        /// <summary>
        /// Determines whether the source <see cref="T"/> is included within the specified collection,
        /// using a case sensitive comparison for any elements of type string.
        /// </summary>
        public static bool In<T>(this T source, params T[] list)
        {
            // A null or empty list means no match.
            if (!list.AnySafe())
                return false;
            if (typeof(T) != typeof(double))
                return list.Any(x => object.Equals(source, x));
            // Doubles go through IsEquals rather than object.Equals.
            var src = Convert.ToDouble(source);
            return list.Cast<double>().Any(x => x.IsEquals(src));
        }

        public static bool AnySafe<T>(this IReadOnlyCollection<T> @this, Func<T, bool> match = null) => @this?.Any(match ?? (_ => true)) ?? false;

        public static DateTime ToUnspecified(this DateTime that) => DateTime.SpecifyKind(that, DateTimeKind.Unspecified);
        
        public static void ForEach<T>(this IEnumerable<T> collection, Action<T> action)
        {
            // A null action is ignored and the collection is not enumerated.
            if (action == null)
                return;

            foreach (var item in collection)
                action(item);
        }

        /// <summary>
        /// NextDouble is in [0, 1), so min 10, max 20 and a draw of 0.5 give 15.
        /// </summary>
        public static long NextLong(this Random that, long min, long max) => min + (long)((max - min) * that.NextDouble());
    }
}
