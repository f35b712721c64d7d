/*
 * Turns enum values into display text. A field tagged with ResourceDescriptionAttribute supplies a
 * resource key and a ResourceManager, and EnumExtention.GetDescription looks up that key.
 * GetCustomAttribute finds the attribute through reflection and caches it for each pair of
 * attribute type and enum value.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;
using Jalderia.Common.Resources;

namespace Jalderia.Common
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class ResourceDescriptionAttribute : Attribute
    {
        public ResourceDescriptionAttribute(string name)
        {
            // Without an explicit manager, the key is looked up in Descriptions.ResourceManager.
            Resource = Descriptions.ResourceManager;
            Name = name;
        }
        public ResourceDescriptionAttribute(ResourceManager resourceManager, string name)
        {
            Resource = resourceManager;
            Name = name;
        }

        /// <summary>
        /// Uses the current UI culture. ResourceManager.GetString returns null when the key is
        /// absent.
        /// </summary>
        public string GetDescription()
        {
            return Resource.GetString(Name);
        }

        public ResourceManager Resource { get; private set; }
        public string Name { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class DoNotLocalizeAttribute : Attribute
    {
        public DoNotLocalizeAttribute() { }
    }

    public static class EnumExtention
    {
        public static string GetDescription(this Enum e)
        {
            var descriptionAttribute = GetCustomAttribute<ResourceDescriptionAttribute>(e);
            // With a neutral UI culture such as "ru", the lookup is forced to en-US, and a
            // specific culture goes through GetDescription. With no attribute, the enum's own
            // ToString text is returned.
            return descriptionAttribute != null
                ? Thread.CurrentThread.CurrentUICulture.IsNeutralCulture
                ? descriptionAttribute.Resource.GetString(descriptionAttribute.Name, new CultureInfo("en-US"))
                : descriptionAttribute.GetDescription()
                : e.ToString();
        }

        /// <summary>
        /// Keyed by the attribute type and the boxed enum value, so values of different enum types
        /// with the same number have separate entries.
        /// </summary>
        static ConcurrentDictionary<object, object> cachedAttributes =
            new ConcurrentDictionary<object, object>();

        /// <summary>
        /// The cache is shared across every T, with a separate entry for each attribute type.
        /// </summary>
        public static T GetCustomAttribute<T>(this Enum e) where T : Attribute
        {
            lock (cachedAttributes)
            {
                // The cache key is a Tuple of the attribute type and the boxed value. The
                // attribute is read once per key from the enum field whose name matches the value.
                var attribute = cachedAttributes.GetOrAdd(Tuple.Create(typeof(T), (object)e), key => ReflectionHelper
                        .GetFieldAttribute<T>(e.GetType().GetField(Enum.GetName(e.GetType(), e)))) as Attribute;

                return attribute is DoNotLocalizeAttribute
                    ? null
                    : attribute as T;
            }
        }
    }
}
