/*
 * Compares two structs of the same type field by field through reflection, skipping fields marked
 * with IgnoreFieldOnCompareAttribute. The filtered list of public instance fields is cached per
 * type. Each field's value is read from both structs, and values that are collections are ignored.
 * DateTime values may differ by up to one second. The first real difference is traced when a trace
 * source is given, and the method then returns false.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Jalderia.Base.Storage;
using Jalderia.Base.Tracing;

namespace Jalderia.Common
{
    [AttributeUsage(AttributeTargets.Field, Inherited = false)]
    public class IgnoreFieldOnCompareAttribute : Attribute { }

    public static class JalderiaStructureComparer
    {
        /// <summary>
        /// True when the member carries IgnoreFieldOnCompareAttribute.
        /// </summary>
        static bool IgnoreFieldOnCompare(MemberInfo field)
        {
            var attribute =
                Attribute.GetCustomAttribute(field,
                                             typeof(IgnoreFieldOnCompareAttribute)) as IgnoreFieldOnCompareAttribute;

            if (attribute != null)
                return true;


            return false;
        }

        /// <summary>
        /// List of the fields to compare for each struct type, kept for the life of the process.
        /// </summary>
        static readonly ConcurrentDictionary<Type, MemberInfo[]> ComparerCache =
            new ConcurrentDictionary<Type, MemberInfo[]>();

        /// <summary>
        /// Сравнивает поля second структуры с полями first структуры за исключением полей помеченых атрибутом IgnoreFieldOnCompareAttribute
        /// </summary>
        public static bool CompareBaseFields<T>(T first, T second) where T : struct
        {
            return CompareBaseFields(first, second, null);
        }

        public static bool CompareBaseFields<T>(T first, T second, TraceSource traceSource) where T : struct
        {
            var type = typeof (T);
            // The filtered array is built before GetOrAdd runs, so the reflection happens on every
            // call. Only the first array stored for a type is kept.
            var publicInstanceMembers =
                ComparerCache.GetOrAdd(type,
                                       ReflectionHelper.GetPublicInstanceMembers(type, MemberTypes.Field).
                                           Where(@field => !IgnoreFieldOnCompare(@field)).ToArray());

            foreach (var member in publicInstanceMembers)
            {
                // Both structs are boxed for InvokeMember, and each field value comes back as an
                // object, so value-type fields are boxed too.
                var f =
                    type.InvokeMember(member.Name, BindingFlags.GetField, null, first, null);
                var s =
                    type.InvokeMember(member.Name, BindingFlags.GetField, null, second, null);



                if (f != null)
                {
                    // Values that implement IList or IDictionary, such as arrays and a Hashtable,
                    // are skipped without comparing.
                    if (f.GetType().GetInterface(typeof(System.Collections.IList).ToString()) != null)
                        continue;

                    if (f.GetType().GetInterface(typeof(System.Collections.IDictionary).ToString()) != null)
                        continue;
                    
                    if(f.Equals(s))
                        continue;

                    if (f.GetType() == typeof(DateTime))
                    {
                        var val1 = (DateTime)f;
                        var val2 = (DateTime)s;
                        // Duration makes the check symmetric: values 0.8 seconds apart pass, and
                        // values 1.5 seconds apart fail.
                        if ((val1 - val2).Duration() > TimeSpan.FromSeconds(1))
                        {
                            if (traceSource != null)
                                traceSource.TraceMessage(TraceEventType.Warning,
                                                         "Compare type {0}: different field [{1}] datetime values: [{2}] & [{3}]",
                                                         type.Name, member.Name, val1, val2);
                            return false;
                        }
                        continue;
                    }

                    if (traceSource != null)
                        traceSource.TraceMessage(TraceEventType.Warning,
                                                 "Compare type {0}: different field [{1}] values: [{2}] & [{3}]",
                                                 type.Name, member.Name, f, s);
                    return false;
                }

                // When first is null, a null second or a collection second counts as equal. Any
                // other non-null second is a difference.
                if (s != null &&
                    s.GetType().GetInterface(typeof (System.Collections.IList).ToString()) ==
                    null &&
                    s.GetType().GetInterface(typeof (System.Collections.IDictionary).ToString()) ==
                    null)
                {
                    if (traceSource != null)
                        traceSource.TraceMessage(TraceEventType.Warning,
                                                 "Compare type {0}: different field {1} values: NULL & {2}",
                                                 type.Name, member.Name, s);
                    return false;
                }
            }

            // Reached only when no compared field differed.
            return true;
        }
    }
}
