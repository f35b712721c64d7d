/*
 * Helpers for custom serialization: reading values from a SerializationInfo only when a key
 * exists, falling back to type defaults, and filling an object from whichever stored members
 * match. EnumKeys builds the name-to-type map that the GetValueOrDefault overloads check before
 * reading. Serializable member lists are cached per type in a concurrent dictionary, and
 * PackStructSerializationInfo writes a value's fields back out.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Jalderia.Base
{
	public static class SerializationHelpers
	{
		/// <summary>
		/// The cache is keyed only by type, so the StreamingContext from the first call for a type
		/// is reused on later calls.
		/// </summary>
		static readonly ConcurrentDictionary<Type, MemberInfo[]> serializableMembers = new ConcurrentDictionary<Type, MemberInfo[]>();

		/// <summary>
		/// Returns default(T) when the name is absent or the stored value is not a T; for example,
		/// a stored long read as int gives 0.
		/// </summary>
		public static T GetValueOrDefault<T>(this SerializationInfo info, string name, Dictionary<string, Type> aviableKeys)
		{
			if(aviableKeys.ContainsKey(name))
			{
				var value = info.GetValue(name, aviableKeys[name]);
				if(value is T)
					return (T)value;
			}

			return default(T);
		}

		/// <summary>
		/// Unlike the generic overload, this returns the stored value without checking it against
		/// T; T is used only to pick the default.
		/// </summary>
		public static object GetValueOrDefault(this SerializationInfo info, string name, Type T, Dictionary<string, Type> aviableKeys)
		{
			if(!aviableKeys.ContainsKey(name))
				return GetDefault(T);

			return info.GetValue(name, aviableKeys[name]);
		}

		/// <summary>
		/// Value types get a boxed default instance and reference types get null; for example,
		/// typeof(int) gives 0.
		/// </summary>
		public static object GetDefault(Type type)
		{
			if(type.IsValueType)
				return Activator.CreateInstance(type);
			return null;
		}

		public static MemberInfo[] GetSerializableMembers(Type T, StreamingContext context)
		{
			return serializableMembers.GetOrAdd(T, type => FormatterServices.GetSerializableMembers(type, context));
		}

		/// <summary>
		/// Enumerates every entry on each call; when reading many names, call EnumKeys once and
		/// pass the resulting map.
		/// </summary>
		public static T GetValueOrDefault<T>(this SerializationInfo info, string name)
		{
			var keys = info.EnumKeys();
			return GetValueOrDefault<T>(info, name, keys);
		}

		public static Dictionary<string, Type> EnumKeys(this SerializationInfo info)
		{
			var aviableKeys = new Dictionary<string, Type>();
			SerializationEntry entry;

			var iter = info.GetEnumerator();
			while(iter.MoveNext())
			{
				entry = iter.Current;
				aviableKeys.Add(entry.Name, entry.ObjectType);
			}

			return aviableKeys;
		}

		/// <summary>
		/// Writes each serializable field of structure under its field name with its declared type;
		/// members that are not fields are skipped.
		/// </summary>
		public static void PackStructSerializationInfo(SerializationInfo info, StreamingContext context, object structure)
		{
			var members = GetSerializableMembers(structure.GetType(), context);
			foreach(var field in members.OfType<FieldInfo>())
				info.AddValue(field.Name, field.GetValue(structure), field.FieldType);
		}

		// version of ISerializationSurrogate.SetObjectData which deserializes only existed fields without exceptioes
		public static object SurrogateSetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
		{
			// Members come from info.ObjectType, the type recorded in the stream, not from the
			// type of obj.
			var members = FormatterServices.GetSerializableMembers(info.ObjectType, context);
			return SurrogateSetObjectData(obj, info, members);
		}

		/// <summary>
		/// Only fields and properties are considered; a member whose name is missing from info is
		/// silently skipped, so obj keeps its current value for it.
		/// </summary>
		public static object SurrogateSetObjectData(object obj, SerializationInfo info, IEnumerable<MemberInfo> members)
		{
			var currentMembers = new List<MemberInfo>();
			var currentValues = new List<object>();
			foreach(var member in members)
			{
				// Members other than fields and properties leave type null and are skipped.
				var type = (Type)null;
				switch (member.MemberType)
				{
					case MemberTypes.Field:
						type = ((FieldInfo)member).FieldType;
						break;
					case MemberTypes.Property:
						type = ((PropertyInfo)member).PropertyType;
						break;
				}
				try
				{
					if (type != null)
					{
						// The value is added before the member so the two lists stay aligned by
						// index; if GetValue throws, neither list gets an entry.
						currentValues.Add(info.GetValue(member.Name, type));
						currentMembers.Add(member);
					}
				}
				catch (SerializationException) { /*Member not found*/ }
			}

			// PopulateObjectMembers pairs the two arrays by index.
			FormatterServices.PopulateObjectMembers(obj, currentMembers.ToArray(), currentValues.ToArray());
			return obj;
		}
	}
}
