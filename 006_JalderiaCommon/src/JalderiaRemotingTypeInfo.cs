/*
 * Decides whether a remoting proxy may be cast to a requested type, using a list of
 * assembly-qualified interface names and a base type name. CanCastTo answers object and
 * MarshalByRefObject at once. Otherwise it resolves a stored name to a Type through a shared cache
 * and checks assignability. Both names are stored in serialization data, so the check still works
 * after the object is deserialized.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Serialization;


namespace Jalderia.Common
{
    [Serializable()]
    public sealed class JalderiaRemotingTypeInfo : IRemotingTypeInfo, ISerializable
    {
        /// <summary>
        /// Maps a type name to its resolved Type. A name that cannot be resolved is cached as null,
        /// so it is never looked up again. This cache is not serialized, so a deserialized instance
        /// starts with it empty.
        /// </summary>
        private readonly ConcurrentDictionary<string, Type> cache = new ConcurrentDictionary<string, Type>();
        private readonly string[] implementedInterfaces;

        /// <summary>
        /// Uses MarshalByRefObject's assembly-qualified name as the base type name.
        /// </summary>
        public JalderiaRemotingTypeInfo(string[] implementedInterfaces)
            : this(typeof(MarshalByRefObject).AssemblyQualifiedName, implementedInterfaces)
        {

        }

        internal JalderiaRemotingTypeInfo(string baseTypeName, string[] implementedInterfaces)
        {
            this.implementedInterfaces = implementedInterfaces;
            TypeName = baseTypeName;
        }

        /// <summary>
        /// Returns true only when toTypeName resolves to a type that fromType can be assigned from.
        /// Type.GetType(key, false) returns null instead of throwing, so an unknown name gives
        /// false.
        /// </summary>
        private bool CompareTypes(Type fromType, string toTypeName)
        {
             var toType = cache.GetOrAdd(toTypeName, (key) => Type.GetType(key, false));
             return toType != null && fromType.IsAssignableFrom(toType);
        }

        public string TypeName { get; set; }

        /// <summary>
        /// A null type gives false, and a non-interface class passes only if it is marshal-by-ref
        /// and the stored TypeName resolves to a type derived from it.
        /// </summary>
        public bool CanCastTo(Type fromType, object o)
        {
            if (fromType == null)
            {
                return false; 
            }
            if (fromType == typeof(MarshalByRefObject) || fromType == typeof(object))
            {
                return true;
            }
            if (fromType.IsInterface)
            {
                // Passes if at least one listed interface name resolves to a type assignable to
                // fromType. An empty list gives false.
                return implementedInterfaces.Any(allowed => CompareTypes(fromType, allowed));
            }
            return fromType.IsMarshalByRef && CompareTypes(fromType, TypeName);

        }


        /// <summary>
        /// Reads the same "typeName" and "inter" keys that GetObjectData writes.
        /// </summary>
        private JalderiaRemotingTypeInfo(SerializationInfo info, StreamingContext context)
            : this((string)info.GetValue("typeName", typeof(string)), (string[])info.GetValue("inter", typeof(string[])))
        {
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("inter", implementedInterfaces, typeof(string[]));
            info.AddValue("typeName", TypeName, typeof(string));
        }

    }
}
