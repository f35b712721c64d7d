using System;
using System.Linq;
using System.Reflection;

namespace VALSAFEN.SharedEverywhere.Exstensions
{
    public static class CloneDataExt
    {
        /// <summary>
        /// A new T whose writable properties take the values of the source's readable properties
        /// of the same name. skip leaves a target property out; convert turns a value into what the
        /// target property holds. Without a converter a value the property cannot hold is left out.
        /// </summary>
        public static T CloneData<T>(this object source, Func<PropertyInfo, bool> skip = null, Func<PropertyInfo, object, object> convert = null)
            where T : new()
        {
            var result = new T();
            if (source == null)
                return result;

            var sourceProperties = source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .GroupBy(p => p.Name)
                .ToDictionary(g => g.Key, g => g.First());

            foreach (var target in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                PropertyInfo from;
                if (!target.CanWrite || !sourceProperties.TryGetValue(target.Name, out from) || (skip != null && skip(target)))
                    continue;

                var value = from.GetValue(source);
                if (convert != null)
                    value = convert(target, value);

                if (value == null ? !target.PropertyType.IsValueType : target.PropertyType.IsInstanceOfType(value))
                    target.SetValue(result, value);
            }

            return result;
        }
    }
}
