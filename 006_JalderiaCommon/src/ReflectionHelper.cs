/*
 * Caches reflection results in static concurrent dictionaries keyed by assembly name or by type,
 * and offers enum helpers built on them. GetEnumMembers and GetMemberByName share one member
 * cache, while public instance members have a cache of their own. GetAssemblyTypes, GetEnumValues
 * and GetEnumMembers return the cached arrays themselves, so every caller shares them;
 * GetPublicInstanceMembers copies into a new array.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Jalderia.Common
{
    public static class ReflectionHelper
    {
        private static readonly ConcurrentDictionary<string, Type[]> assemblyTypesDict = new ConcurrentDictionary<string, Type[]>();

        /// <summary>
        /// The key is the assembly's full name, so two loaded assemblies with the same identity
        /// share one entry.
        /// </summary>
        public static Type[] GetAssemblyTypes(this Assembly assembly)
        {
            return assemblyTypesDict.GetOrAdd(assembly.FullName, assembly.GetTypes());
        }

        private static readonly ConcurrentDictionary<Type, Array> enumValuesDict = new ConcurrentDictionary<Type, Array>();
        private static readonly Array emptyValues = new object[0];

        /// <summary>
        /// A non-enum type gets a shared empty array instead of an exception.
        /// </summary>
        public static Array GetEnumValues(Type enumType)
        {
            if (!enumType.IsEnum)
            {
                return emptyValues;
            }
            return enumValuesDict.GetOrAdd(enumType, Enum.GetValues(enumType));
        }

        private static readonly ConcurrentDictionary<Type, MemberInfo[]> typeMembersDict = new ConcurrentDictionary<Type, MemberInfo[]>();
        private static readonly MemberInfo[] emptyMembers = new MemberInfo[0];

        /// <summary>
        /// Finds the member by comparing value.ToString() with member names. A combination of
        /// flags, whose text looks like "A, B", matches no name and yields the empty array.
        /// </summary>
        public static MemberInfo[] GetEnumMember<TEnum>(TEnum value) where TEnum : struct
        {
            Type typeEnum = typeof (TEnum);
            MemberInfo[] members = GetEnumMembers(typeEnum);
            string valuestr = value.ToString();
            foreach (var member in members)
            {
                if (valuestr.Equals(member.Name))
                {
                    return new[] {member};
                }
            }
            return emptyMembers;
        }

        public static MemberInfo[] GetEnumMembers(Type enumType)
        {
            if (!enumType.IsEnum)
            {
                return emptyMembers;
            }
            return typeMembersDict.GetOrAdd(enumType, enumType.GetMembers());
        }

        public static MemberInfo[] GetMemberByName(Type type, string memberName)
        {
            MemberInfo[] members = typeMembersDict.GetOrAdd(type, type.GetMembers());
            foreach (var member in members)
            {
                if (memberName.Equals(member.Name))
                {
                    return new[] {member};
                }
            }
            return members;
        }

        private static readonly ConcurrentDictionary<Type, MemberInfo[]> TypeInstanceMembersDict = new ConcurrentDictionary<Type, MemberInfo[]>();

        /// <summary>
        /// Null or empty memberTypes means no filtering. Otherwise a member is kept when its
        /// MemberType equals any listed kind, and a new array is returned on each call.
        /// </summary>
        public static MemberInfo[] GetPublicInstanceMembers(Type type, params MemberTypes[] memberTypes)
        {
            var allMembers = TypeInstanceMembersDict.GetOrAdd(type, type.GetMembers(BindingFlags.Instance | BindingFlags.Public));
            var res = new List<MemberInfo>();
            if (memberTypes == null || memberTypes.Length == 0)
            {
                res.AddRange(allMembers);
            }else
            {
                foreach (var member in allMembers)
                {
                    if (memberTypes.Any(x => member.MemberType == x))
                    {
                        res.Add(member);
                    }
                }
            }
            return res.ToArray();
        }

        /// <summary>
        /// Looks up the member named by the value's text and reads the attributes of type T
        /// declared on it, ignoring inherited ones. When there are none it returns null, not an
        /// empty array.
        /// </summary>
        public static T[] GetEnumValueAttribute<T,TE>(this TE userEnumValue) where T : class
        {
            Type enumType = typeof(TE);
            MemberInfo[] memInfo = enumType.GetMember(userEnumValue.ToString());
            var attributes = memInfo[0].GetCustomAttributes(typeof(T), false);
            if (attributes.Length == 0)
            {
                return null;
            }
            return (T[])attributes;
        }

        /// <summary>
        /// The field's attribute of type T, or its DoNotLocalizeAttribute when it carries one; null
        /// for a null field.
        /// </summary>
        public static Attribute GetFieldAttribute<T>(FieldInfo field) where T : Attribute
        {
            if (field == null) return null;
            return field.GetCustomAttributes(false).OfType<Attribute>()
                .FirstOrDefault(a => a is DoNotLocalizeAttribute || a is T);
        }
    }
}
