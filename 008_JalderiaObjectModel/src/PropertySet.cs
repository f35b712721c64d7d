using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Diagnostics.CodeAnalysis;

namespace Jalderia.ObjectModel
{
    /// <summary>
    /// Attribute to control the use of fields in relative code generation by describing naming.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class PropertySetMemberAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertySetMemberAttribute"/> class.
        /// </summary>
        public PropertySetMemberAttribute()
        {
            // An empty name makes GetPropertySetMembers fall back to the field's own name.
            this.Name = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertySetMemberAttribute"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        public PropertySetMemberAttribute(string name)
        {
            this.Name = name;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; private set; }
    }

    /// <summary>
    /// Portable way to transfer of object data.
    /// </summary>
    public static class PropertySet
    {
        /// <summary>
        /// This is the reserved key for the type name. A field name equal to this key would be
        /// overwritten by GatherProperties.
        /// </summary>
        private const string typePropname = "Type-E02906AB-5025-4E3A-B4FA-D5F04326DB0A";
        
        /// <summary>
        /// Handlers are cached per exact runtime type. Each dictionary is locked on its own during
        /// lookup and insert.
        /// </summary>
        private static Dictionary<Type, GatherPropertiesHandler> gatherPropertiesHandlers = new Dictionary<Type, GatherPropertiesHandler>();
        private static Dictionary<Type, ApplyPropertiesHandler> applyPropertiesHandlers = new Dictionary<Type, ApplyPropertiesHandler>();
        private static Dictionary<Type, CreateObjectHandler> createObjectHandlers = new Dictionary<Type, CreateObjectHandler>();

        /// <summary>
        /// Applies properties to the specified object.
        /// </summary>
        /// <param name="destination">The destination.</param>
        /// <param name="properties">The properties.</param>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown if <paramref name="destination"/> is null.
        /// </exception>
        public static void ApplyProperties(object destination, Hashtable properties)
        {
            if (destination == null)
            {
                throw new ArgumentNullException("destination");
            }

            ApplyPropertiesHandler handler = null;

            // Building the handler happens inside the lock, so each type's handler is generated at
            // most once. This holds other threads back while IL is emitted.
            lock (applyPropertiesHandlers)
            {
                if (!applyPropertiesHandlers.TryGetValue(destination.GetType(), out handler))
                {
                    var type = destination.GetType();
                    handler = CreateApplyPropertiesHandler(type);
                    applyPropertiesHandlers[type] = handler;
                }
            }

            // The handler runs outside the lock. A null properties table makes the generated code
            // throw on ContainsKey.
            handler(destination, properties);
        }

        /// <summary>
        /// Creates the object and applies properties to it.
        /// </summary>
        /// <param name="properties">The properties.</param>
        /// <returns>Dynamically created object with applied properties.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown if <paramref name="properties"/> is null.</exception>
        public static object CreateAndApplyProperties(Hashtable properties)
        {
            if (properties == null)
            {
                throw new ArgumentNullException("properties");
            }

            // CreateSourceObject returns null when the type cannot be resolved. ApplyProperties
            // then throws ArgumentNullException.
            var source = CreateSourceObject(properties);
            ApplyProperties(source, properties);

            return source;
        }

        /// <summary>
        /// Gathers properties from the specified object.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns>Properties.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown if <paramref name="source"/> is null.</exception>
        public static Hashtable GatherProperties(object source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            GatherPropertiesHandler handler = null;

            var sourceType = source.GetType();

            lock (gatherPropertiesHandlers)
            {
                if (!gatherPropertiesHandlers.TryGetValue(source.GetType(), out handler))
                {
                    handler = CreateGatherPropertiesHandler(sourceType);
                    gatherPropertiesHandlers[sourceType] = handler;
                }
            }

            // A new table is filled on each call, so callers own the result.
            var properties = new Hashtable();

            if (handler != null)
            {
                handler(source, properties);
            }

            // The type name is written last, so it always overrides a field with the same key.
            // This is the name that CreateSourceObject resolves later.
            properties[typePropname] = sourceType.AssemblyQualifiedName;

            return properties;
        }

        /// <summary>
        /// Gets the property set members for the specified type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns> A list of fields that are support for copying. </returns>
        private static IEnumerable<PropertySetMember> GetPropertySetMembers(Type type)
        {
            var members = new List<PropertySetMember>();
            // Only fields declared on this type are returned, not private fields of base classes.
            // Marked properties are ignored, since the attribute targets fields only.
            var fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            foreach (var field in fields)
            {
                var attributes = field.GetCustomAttributes(typeof(PropertySetMemberAttribute), false);

                if (attributes.Length == 0)
                {
                    continue;
                }

                PropertySetMemberAttribute pa = null;

                foreach (var attribute in attributes)
                {
                    // Only the first matching attribute is used. The attribute does not allow
                    // multiple instances anyway.
                    pa = attribute as PropertySetMemberAttribute;
                    break;
                }
                
                if (pa != null)
                {
                    // A blank or whitespace-only name falls back to the field name. Two fields
                    // that map to the same name write to the same key, and the later one wins.
                    members.Add(new PropertySetMember { Field = field, Name = string.IsNullOrWhiteSpace(pa.Name) ? field.Name : pa.Name });
                }
            }

            return members;
        }

        /// <summary>
        /// Creates the apply properties handler for the specified type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns> An instance of <see cref="ApplyPropertiesHandler"/>. </returns>
        private static ApplyPropertiesHandler CreateApplyPropertiesHandler(Type type)
        {
            var members = GetPropertySetMembers(type);

            var containsKeyMethod = typeof(Hashtable).GetMethod("ContainsKey", new[] { typeof(object) });
            var indexerMethod = typeof(Hashtable).GetMethod("get_Item", new[] { typeof(object) });

            // The method is attached to PropertySet and skips visibility checks, which lets the IL
            // access non-public fields of the target type.
            var method = new DynamicMethod("Properties2" + type.Name, typeof(void), new[] { typeof(object), typeof(Hashtable) }, typeof(PropertySet), true);

            method.InitLocals = true;

            var il = method.GetILGenerator();

            // Local 0 holds the typed object. Local 1 holds the "key missing" flag.
            il.DeclareLocal(type);
            il.DeclareLocal(typeof(bool));

            il.Emit(OpCodes.Ldarg_0);
            // Castclass throws if the object is not of this type. For value types this cast would
            // fail, so only reference types are supported.
            il.Emit(OpCodes.Castclass, type);
            il.Emit(OpCodes.Stloc_0);

            foreach (var member in members)
            {
                var label = il.DefineLabel();

                // Computes ContainsKey(name) == false. When the key is missing, the field is
                // skipped and keeps its current value.
                il.Emit(OpCodes.Ldarg_1);
                il.Emit(OpCodes.Ldstr, member.Name);
                il.Emit(OpCodes.Callvirt, containsKeyMethod);
                il.Emit(OpCodes.Ldc_I4_0);
                il.Emit(OpCodes.Ceq);
                il.Emit(OpCodes.Stloc_1);
                il.Emit(OpCodes.Ldloc_1);
                il.Emit(OpCodes.Brtrue_S, label);

                il.Emit(OpCodes.Ldloc_0);
                il.Emit(OpCodes.Ldarg_1);
                il.Emit(OpCodes.Ldstr, member.Name);
                il.Emit(OpCodes.Callvirt, indexerMethod);
                // For a value-type field, a null or wrongly typed entry throws. For a
                // reference-type field, Unbox_Any acts like Castclass and lets null through.
                il.Emit(OpCodes.Unbox_Any, member.Field.FieldType);
                // The field is written directly, bypassing any property setter logic.
                il.Emit(OpCodes.Stfld, member.Field);

                il.MarkLabel(label);
            }

            il.Emit(OpCodes.Ret);

            return (ApplyPropertiesHandler)method.CreateDelegate(typeof(ApplyPropertiesHandler));
        }

        /// <summary>
        /// Creates the gather properties handler for the specified type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns> An instance of <see cref="GatherPropertiesHandler"/>. </returns>
        private static GatherPropertiesHandler CreateGatherPropertiesHandler(Type type)
        {
            var members = GetPropertySetMembers(type);

            var indexerMethod = typeof(Hashtable).GetMethod("set_Item", new [] { typeof(object), typeof(object) });

            var method = new DynamicMethod(type.Name + "2Properties", typeof(void), new[] { typeof(object), typeof(Hashtable) }, typeof(PropertySet), true);

            method.InitLocals = true;

            var il = method.GetILGenerator();

            il.DeclareLocal(type);

            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Castclass, type);
            il.Emit(OpCodes.Stloc_0);

            foreach (var member in members)
            {
                // Emits properties[name] = field, boxing value types first. For reference types
                // the stored value is the same reference, not a copy.
                il.Emit(OpCodes.Ldarg_1);
                il.Emit(OpCodes.Ldstr, member.Name);
                il.Emit(OpCodes.Ldloc_0);
                il.Emit(OpCodes.Ldfld, member.Field);

                if (member.Field.FieldType.IsValueType)
                {
                    il.Emit(OpCodes.Box, member.Field.FieldType);
                }

                il.Emit(OpCodes.Callvirt, indexerMethod);
            }

            il.Emit(OpCodes.Ret);

            return (GatherPropertiesHandler)method.CreateDelegate(typeof(GatherPropertiesHandler));
        }

        /// <summary>
        /// Creates the create object handler for the specified type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns> An instance of <see cref="CreateObjectHandler"/>. </returns>
        private static CreateObjectHandler CreateCreateObjectHandler(Type type)
        {
            // The DynamicMethod returns the concrete type but is bound to a delegate returning
            // object. The Type parameter is ignored.
            var method = new DynamicMethod(type.Name + "2Properties", type, new[] { typeof(Type) }, typeof(PropertySet));
            // This requires a public parameterless constructor. Without one, constructor is null
            // and emitting Newobj fails.
            var constructor = type.GetConstructor(new Type[0]);

            method.InitLocals = true;

            var il = method.GetILGenerator();
            
            il.Emit(OpCodes.Newobj, constructor);
            il.Emit(OpCodes.Ret);

            return (CreateObjectHandler)method.CreateDelegate(typeof(CreateObjectHandler));
        }

        /// <summary>
        /// Creates the instance of the source type based on properties.
        /// </summary>
        /// <param name="properties">The properties.</param>
        /// <returns>Object instance.</returns>
        public static object CreateSourceObject(Hashtable properties)
        {
            // Returns null when the type key is missing, blank or cannot be resolved. In that case
            // no object is created.
            var type = RecognizeSourceType(properties);

            CreateObjectHandler handler = null;

            if (type != null)
            {
                lock (createObjectHandlers)
                {
                    if (!createObjectHandlers.TryGetValue(type, out handler))
                    {
                        handler = CreateCreateObjectHandler(type);
                        createObjectHandlers[type] = handler;
                    }
                }
            }

            object newObject = null;

            if (handler != null)
            {
                newObject = handler(type);
            }

            return newObject;
        }

        /// <summary>
        /// Gets the type of properties source.
        /// </summary>
        /// <param name="properties">The properties.</param>
        /// <returns>Object type or null.</returns>
        private static Type RecognizeSourceType(Hashtable properties)
        {
            Type type = null;

            if (properties.ContainsKey(typePropname))
            {
                // A value under this key that is not a string throws InvalidCastException here.
                var serializedType = (string)properties[typePropname];

                if (!String.IsNullOrWhiteSpace(serializedType))
                {
                    // Type.GetType returns null when the type cannot be resolved. The
                    // assembly-qualified name written by GatherProperties lets it load types from
                    // other assemblies.
                    type = Type.GetType(serializedType);
                }
            }

            return  type;
        }

        /// <summary>
        /// Apply properties to fields handler delegate.
        /// </summary>
        /// <param name="destination">The target object; properties should be apply to.</param>
        /// <param name="properties">The source properties collection.</param>
        private delegate void ApplyPropertiesHandler(object destination, Hashtable properties);

        /// <summary>
        /// Collect object properties delegate.
        /// </summary>
        /// <param name="source">The source object.</param>
        /// <param name="properties">The properties container.</param>
        private delegate void GatherPropertiesHandler(object source, Hashtable properties);

        /// <summary>
        /// Creates object based on properties.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns> A source object instance. </returns>
        private delegate object CreateObjectHandler(Type type);

        /// <summary>
        /// Class to encapsulate field data.
        /// </summary>
        private class PropertySetMember
        {
            /// <summary>
            /// Gets or sets the field.
            /// </summary>
            /// <value>The field.</value>
            public FieldInfo Field { get; set; }

            /// <summary>
            /// Gets or sets the name.
            /// </summary>
            /// <value>The name.</value>
            public string Name { get; set; }
        }
    }
}
