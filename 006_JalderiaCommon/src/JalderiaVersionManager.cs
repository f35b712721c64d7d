/*
 * Keeps the version numbers that decide whether serialized storage, catalog and session structures
 * received over a client-server connection can be accepted. A static constructor reads version
 * attributes once into two caches: one keyed by component flag and one keyed by storage object
 * type. Initialize then only supplies the trace source and the product version provider.
 * SetVersion stamps outgoing structures from these caches, ValidateDataVersion checks incoming
 * ones against the cached minimal and current versions, and FilterUnsupportedStorageProperties
 * strips property values that could not be loaded. One lock object guards the version provider and
 * the lazily read product version string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using Jalderia.Base.Errors;
using Jalderia.Base.Storage;
using Jalderia.Base.Tracing;

namespace Jalderia.Common
{
    /// <summary>
    /// Uses object version method to check object compatibility for client-server network communication.
    /// JalderiaVersionManager contains current tools versions and cache only.
    /// </summary>
    public static class JalderiaVersionManager
    {
        /// <summary>
        /// Runtime type looked up by name through reflection. It is null where the running
        /// framework does not define it, and then the private property filter does nothing.
        /// </summary>
        private static readonly Type typeHolder = Type.GetType("System.Runtime.Serialization.TypeLoadExceptionHolder");
        /// <summary>
        /// Non-public instance field of that type, read only to put the unloaded type's name into a
        /// warning trace.
        /// </summary>
        private static readonly FieldInfo typeHolderValue = typeHolder != null
            ? typeHolder.GetField("m_typeName", BindingFlags.NonPublic | BindingFlags.Instance)
            : null;

        /// <summary>
        /// Structures which are serialized directly. These structures play role of containers
        /// </summary>
        private static readonly Dictionary<StorageObjectType, Type> VersionControlledStructures =
            new Dictionary<StorageObjectType, Type>
            {
                { StorageObjectType.Storage, typeof(JalderiaStorageInfo) },
                { StorageObjectType.Catalog, typeof(JalderiaDataCatalogInfo) },
                { StorageObjectType.Session, typeof(JalderiaDataSessionInfo) }
            };

        /// <summary>
        /// Filled only in the static constructor and only read afterwards. A component flag is
        /// present only when its enum value carries a ComponentDataVersionAttribute.
        /// </summary>
        private static readonly Dictionary<JalderiaComponentFlag, ComponentDataVersionAttribute> ComponentVersionCache;
        /// <summary>
        /// Holds entries only for the structures in VersionControlledStructures whose type carries
        /// StorageDataVersionAttribute. A missing entry makes the version read as 0 and accepts
        /// every incoming version.
        /// </summary>
        private static readonly Dictionary<StorageObjectType, StorageDataVersionAttribute> StorageObjectVersionCache;
        /// <summary>
        /// Guards the provider delegate and the cached product version string.
        /// </summary>
        private static readonly object Latch;

        private static Func<string> jalderiaVersionProvider;
        /// <summary>
        /// Stays empty until the provider returns a non-empty value, so GetJalderiaVersion keeps
        /// calling the provider while it is null or empty.
        /// </summary>
        private static string jalderiaVersion;
        /// <summary>
        /// Created with a default name here so tracing works before Initialize replaces it.
        /// </summary>
        private static TraceSource versionManagerTraceSource;


        /// <summary>
        /// Runs once before the class is first used, so both caches exist before Initialize or any
        /// setter or validator is called.
        /// </summary>
        static JalderiaVersionManager()
        {
            Latch = new object();
            jalderiaVersionProvider = null;
            jalderiaVersion = string.Empty;

            versionManagerTraceSource = new TraceSource("VersionManager");

            //collect all component version attributes
            ComponentVersionCache = new Dictionary<JalderiaComponentFlag, ComponentDataVersionAttribute>();
            // Every enum value is probed, and values without the attribute are left out of the
            // cache.
            foreach (JalderiaComponentFlag component in Enum.GetValues(typeof(JalderiaComponentFlag)))
            {
                ComponentDataVersionAttribute attribute = GetVersionAttributeDirectly(component);
                if (attribute != null)
                {
                    ComponentVersionCache.Add(component, attribute);
                }
            }

            //collect all storage data version attributes
            StorageObjectVersionCache = new Dictionary<StorageObjectType, StorageDataVersionAttribute>();
            foreach (var structure in VersionControlledStructures)
            {
                // Reads the attribute from the structure type itself, not from an enum value.
                var attribute = (StorageDataVersionAttribute)Attribute.GetCustomAttribute(structure.Value, typeof(StorageDataVersionAttribute));
                if (attribute != null)
                {
                    StorageObjectVersionCache.Add(structure.Key, attribute);
                }
            }
        }


        #region Initialization

        /// <param name="jalderiaVersionGetter">Method to get pure jalderia version (e.g. short string with current or major and minor jalderia version numbers)</param>
        /// <param name="trace">Component trace source</param>
        public static void Initialize(Func<string> jalderiaVersionGetter, TraceSource trace)
        {
            // Replaces the default trace source before the cache summaries below are written to
            // it.
            VersionManagerTraceSource = trace;
            if (ComponentVersionCache.Any())
            {
                VersionManagerTraceSource.TraceMessage(TraceEventType.Information,
                "[VersionManager] Cached {0} component versions {1}",
                    ComponentVersionCache.Count,
                    string.Join(";", ComponentVersionCache.Select(rc => string.Format("[{0} Version {1} Minversion {2}]", rc.Key, rc.Value.CurrentVersion, rc.Value.MinimalSupportedVersion)))
                );
            }
            else
            {
                // With an empty cache every component passes the compatibility check, so this is
                // traced as Critical instead of failing.
                VersionManagerTraceSource.TraceMessage(TraceEventType.Critical,
                "[VersionManager] No versioned components!");
            }

            if (StorageObjectVersionCache.Any())
            {
                VersionManagerTraceSource.TraceMessage(TraceEventType.Information,
                "[VersionManager] Cached {0} storage versions {1}",
                    StorageObjectVersionCache.Count,
                    string.Join(";", StorageObjectVersionCache.Select(rc => string.Format("[{0} Version {1} Minversion {2}]", rc.Key, rc.Value.CurrentVersion, rc.Value.MinimalSupportedVersion)))
                );
            }
            else
            {
                VersionManagerTraceSource.TraceMessage(TraceEventType.Critical,
                "[VersionManager] No versioned storage objects!");
            }

            // Only the provider is set here. A version string already read by GetJalderiaVersion
            // stays cached and is not refreshed by a later Initialize call.
            lock (Latch)
            {
                jalderiaVersionProvider = jalderiaVersionGetter;
            }
        }

        #endregion

        #region Version Getters

        private static int GetComponentVersion(JalderiaComponentFlag component)
        {
            ComponentDataVersionAttribute versionAttribute;
            if (ComponentVersionCache.TryGetValue(component, out versionAttribute))
            {
                return versionAttribute.CurrentVersion;
            }

            // Returns 0 for a component with no version attribute, the same value a structure gets
            // from GetStorageVersion when it is not version-controlled.
            return 0;
        }

        public static int GetStorageVersion(StorageObjectType storageType)
        {
            StorageDataVersionAttribute versionAttribute;
            if (StorageObjectVersionCache.TryGetValue(storageType, out versionAttribute))
            {
                return versionAttribute.CurrentVersion;
            }

            return 0;
        }

        private static ComponentDataVersionAttribute GetVersionAttributeDirectly(JalderiaComponentFlag component)
        {
            // GetEnumValueAttribute yields the attributes of this type found on the enum value.
            // Only the first is used.
            ComponentDataVersionAttribute[] attributes = component.GetEnumValueAttribute<ComponentDataVersionAttribute, JalderiaComponentFlag>();
            if (attributes != null && attributes.Any())
            {
                // first is enough
                return attributes.First();
            }
            return null;
        }

        public static string GetJalderiaVersion()
        {
            // Double-checked read: the unlocked test skips the lock once a version is cached, and
            // the provider is called under the lock. Without Initialize the provider is null and
            // string.Empty is returned.
            if (string.IsNullOrEmpty(jalderiaVersion))
            {
                lock (Latch)
                {
                    if (jalderiaVersionProvider != null)
                    {
                        jalderiaVersion = jalderiaVersionProvider();
                        VersionManagerTraceSource.TraceMessage(TraceEventType.Information,
                        "[VersionManager] Set new value for JALDERIA version = {0}", jalderiaVersion);
                    }
                }
            }

            return jalderiaVersion;
        }

        #endregion

        #region Version Setters

        public static void SetVersion(ref JalderiaStorageInfo storageInfo)
        {
            // The storage structure holds a nullable version. It receives 0, not null, when
            // Storage has no version attribute.
            int? maybeInvalidStorageVersion = GetStorageVersion(StorageObjectType.Storage);
            storageInfo.storageVersion = maybeInvalidStorageVersion;
            storageInfo.jalderiaVersion = GetJalderiaVersion();
        }

        public static void SetVersion(ref JalderiaDataCatalogInfo catalogInfo)
        {
            catalogInfo.storageVersion = GetStorageVersion(StorageObjectType.Catalog);
            catalogInfo.jalderiaVersion = GetJalderiaVersion();
        }

        public static void SetVersion(ref JalderiaDataSessionInfo sessionInfo)
        {
            // The component version is looked up for the component recorded in the session, so
            // that field must be set before this call.
            sessionInfo.componentVersion = GetComponentVersion(sessionInfo.component);
            sessionInfo.storageVersion = GetStorageVersion(StorageObjectType.Session);
            sessionInfo.jalderiaVersion = GetJalderiaVersion();
        }

        #endregion


        /// <summary>
        /// Copies only the two version fields and leaves every other field of destination
        /// unchanged.
        /// </summary>
        public static void CopyVersionInfo(JalderiaStorageInfo source, ref JalderiaStorageInfo destination)
        {
            destination.storageVersion = source.storageVersion;
            destination.jalderiaVersion = source.jalderiaVersion;
        }

        /// <summary>
        /// Type tests choose which rules apply, and data of any other type passes with no check.
        /// Each failure throws a JalderiaException carrying the structure's name or creation time
        /// plus the sender's product version.
        /// </summary>
        public static void ValidateDataVersion(object data)
        {
            if (data is JalderiaStorageInfo)
            {
                JalderiaStorageInfo storageInfo = (JalderiaStorageInfo)data;
                // A storage structure without a version is accepted with no range check.
                if (!storageInfo.storageVersion.HasValue)
                {
                    return;
                }
               
                // 1.0.0 did't have storageVersion and will send it as null
                if (!IvalleLinVersionCompatible(storageInfo.storageVersion.Value, StorageObjectType.Storage))
                {
                    throw new JalderiaException(JalderiaErrorId.DataVersionStorageIncompatible, storageInfo.name, storageInfo.jalderiaVersion);
                }
            }

            if (data is JalderiaDataCatalogInfo)
            {
                JalderiaDataCatalogInfo catalogInfo = (JalderiaDataCatalogInfo)data;

                // overwise will throw exception on request
                if (!IvalleLinVersionCompatible(catalogInfo.storageVersion, StorageObjectType.Catalog))
                {
                    throw new JalderiaException(JalderiaErrorId.DataVersionCatalogIncompatible, catalogInfo.name, catalogInfo.jalderiaVersion);
                }
            }
            else if (data is JalderiaDataSessionInfo)
            {
                JalderiaDataSessionInfo sessionInfo = (JalderiaDataSessionInfo)data;

                // overwise will throw exception on request
                if (!IsComponentVersionCompatible(sessionInfo.componentVersion, sessionInfo.component) ||
                    !IvalleLinVersionCompatible(sessionInfo.storageVersion, StorageObjectType.Session))
                {
                    throw new JalderiaException(JalderiaErrorId.DataVersionSessionIncompatible, sessionInfo.creationTime, sessionInfo.jalderiaVersion);
                }
            }
        }

        #region IsVersionCompatible Checkers

        private static bool IsComponentVersionCompatible(int version, JalderiaComponentFlag component)
        {
            ComponentDataVersionAttribute versionAttribute;
            ComponentVersionCache.TryGetValue(component, out versionAttribute);

            return IsVersionCompatible(version, versionAttribute);
        }

        private static bool IvalleLinVersionCompatible(int version, StorageObjectType storageObject)
        {
            StorageDataVersionAttribute versionAttribute;
            StorageObjectVersionCache.TryGetValue(storageObject, out versionAttribute);

            return IsVersionCompatible(version, versionAttribute);
        }

        /// <summary>
        /// Accepts the closed range from MinimalSupportedVersion to CurrentVersion. Example:
        /// minimal 2 and current 4 accept 2, 3 and 4, but reject 1 as too old and 5 as newer than
        /// this side.
        /// </summary>
        private static bool IsVersionCompatible(int version, ComponentDataVersionAttribute versionAttribute)
        {
            // If there are no attribute, then this component is supposed to not support versioning
            if (versionAttribute == null)
            {
                return true;
            }

            return version >= versionAttribute.MinimalSupportedVersion && version <= versionAttribute.CurrentVersion;
        }

        #endregion


        /// <summary>
        /// Applies only to storage structures and only when not running on Mono. The filtered value
        /// is written back into data so the caller's reference holds it.
        /// </summary>
        public static void FilterUnsupportedStorageProperties(ref object data)
        {
            if (data is JalderiaStorageInfo && !JalderiaInfrastructure.IsMonoRuntime)
            {
                // .Net only!
                var storageData = (JalderiaStorageInfo)data;
                FilterUnsupportedStorageProperties(ref storageData);
                data = storageData;
            }
        }

        private static void FilterUnsupportedStorageProperties(ref JalderiaStorageInfo storageInfo)
        {
            if (typeHolder != null && storageInfo.properties != null)
            {
                // Keys are collected first and removed after the loop, because changing a standard
                // dictionary while enumerating it throws InvalidOperationException.
                List<object> forRemoving = new List<object>();

                foreach (DictionaryEntry entry in storageInfo.properties)
                {
                    // Values that are instances of the runtime holder type are the ones reported
                    // as not deserializable. Each is traced with its key and the whole structure.
                    if (typeHolder.IsInstanceOfType(entry.Value))
                    {
                        forRemoving.Add(entry.Key);
                        VersionManagerTraceSource.TraceMessage(TraceEventType.Warning,
                            "Cannot deserealize type {0} in key {1}. Object info: {2}",
                            typeHolderValue.GetValue(entry.Value), entry.Key, storageInfo);
                    }
                }

                foreach (object key in forRemoving)
                {
                    storageInfo.properties.Remove(key);
                }
            }
        }

        /// <summary>
        /// Internal read access lets other code in the assembly trace to the same source, and only
        /// Initialize replaces it.
        /// </summary>
        internal static TraceSource VersionManagerTraceSource
        {
            get { return versionManagerTraceSource; }
            private set { versionManagerTraceSource = value; }
        }
    }
}
