using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixvetor.SlimPlatform.Wrapper
{
    public static class ObjectExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> collection, Action<T> action)
        {
            foreach (var item in collection)
                action(item);
        }

        /// <summary>
        /// One "Name: value" line per public property, for the console log.
        /// </summary>
        public static string DumpProperties(this object that)
        {
            if (that == null)
                return "null";
            return string.Join(Environment.NewLine, that.GetType().GetProperties()
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .Select(p => string.Format("{0}: {1}", p.Name, Format(p.GetValue(that, null)))));
        }

        private static string Format(object value)
        {
            if (value is System.Collections.IEnumerable items && !(value is string))
                return "[" + string.Join(", ", items.Cast<object>()) + "]";
            return value?.ToString() ?? "null";
        }
    }
}
