using System;
using System.Collections.Generic;
using System.Linq;

namespace VALSAFEN.SharedEverywhere.Exstensions
{
    public static class ExceptionExt
    {
        /// <summary>
        /// Lazy; yields source first and stops at the first item failing canContinue, without
        /// calling nextItem on it.
        /// </summary>
        public static IEnumerable<TSource> FromHierarchy<TSource>(this TSource source, Func<TSource, TSource> nextItem, Func<TSource, bool> canContinue)
        {
            for (var current = source; canContinue(current); current = nextItem(current))
            {
                yield return current;
            }
        }

        public static IEnumerable<TSource> FromHierarchy<TSource>(this TSource source, Func<TSource, TSource> nextItem) where TSource : class
        {
            return FromHierarchy(source, nextItem, s => s != null);
        }

        /// <summary>
        /// One line per exception, outermost first; a null exception gives an empty string.
        /// </summary>
        public static string GetAllMessages(this Exception exception)
        {
            var messages = exception.FromHierarchy(ex => ex.InnerException)
                .Select(ex => ex.Message);

            return string.Join(Environment.NewLine, messages);
        }

        /// <summary>
        /// The first of the inner exceptions that is of the specified type
        /// </summary>
        /// <typeparam name="T">The type of the searching exception</typeparam>
        /// <param name="exception">AggregateException</param>
        /// <param name="result">Found exception or <see langword="null"/></param>
        /// <returns><see langword = "True"/> exception is found</returns>
        public static bool TryGetInnerException<T>(this AggregateException exception, out T result) where T : Exception
        {
            // Only the direct InnerExceptions are searched, not nested aggregates or inner chains.
            // A null aggregate gives false.
            result = exception?.InnerExceptions
                .OfType<T>()
                .FirstOrDefault();
            return result != null;
        }
    }
}
