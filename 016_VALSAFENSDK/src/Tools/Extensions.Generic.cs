/*
 * Generic extension helpers that the job validators in Extensions use to branch on default values
 * and predicates.
 */
using System;
using System.Collections.Generic;

namespace VALSAFEN.SDK.Tools
{
    public static partial class Extensions
    {
        public static T NotDefaults<T>(this T item)
        {
            return !EqualityComparer<T>.Default.Equals(item, default(T)) ? item : default(T);
        }

        /// <summary>
        /// For example, Items.EvalIf(x =&gt; x == null || x.Length == 0, ...) returns the message
        /// for a null or empty array and defaultValue otherwise.
        /// </summary>
        public static R EvalIf<T, R>(this T item, Func<T, bool> predicate, Func<T, R> evaluator, R defaultValue = default(R))
        {
            return predicate(item) ? evaluator(item) : defaultValue;
        }

        /// <summary>
        /// The checker runs only when item differs from default(T), so it never receives a null
        /// reference.
        /// </summary>
        public static R Check<T, R>(this T item, Func<T, R> checker, R defaultValue = default(R))
        {
            return EqualityComparer<T>.Default.Equals(item, default(T)) ? defaultValue : checker(item);
        }
    }
}
