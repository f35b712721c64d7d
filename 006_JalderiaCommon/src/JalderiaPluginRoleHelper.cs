/*
 * Decides whether an enum-valued plugin may run on this computer. It compares the role flags in
 * the value's ComputerRoleAttribue with the role read once from configuration in the static
 * constructor. Answers are cached per enum type and value, so in the usual case each value's
 * attribute is read by reflection only once.
 */
using System;
using System.Collections.Concurrent;

namespace Jalderia.Common
{
    public static class JalderiaPluginRoleHelper
    {
        private const bool IsAllowedByDefault = true;
        private const JalderiaComputerRole DefaultRole = JalderiaComputerRole.Nothing;

        private static JalderiaComputerRole configRole;

        static JalderiaPluginRoleHelper()
        {
            configRole = ConfigurationHelpers.GetComputerRole();
        }

        public static JalderiaComputerRole ConfigRole { get { return configRole; } }

        /// <summary>
        /// When the configured role is Nothing, every plugin is allowed and no lookup happens. On a
        /// cache miss, TryGetValue has already set the defaults (allowed, Nothing), and these stand
        /// when the value has no attribute. A value is refused only if it requires a non-Nothing
        /// role that shares no bit with ConfigRole. For example, a required role with only bit 4
        /// against a configured role with bits 1 and 2 ANDs to 0 and is refused.
        /// </summary>
        public static bool IsAllowedPlugin<T>(T plugin, out JalderiaComputerRole requiredRoles) where T: struct
        {
            if (ConfigRole == JalderiaComputerRole.Nothing)
            {
                requiredRoles = JalderiaComputerRole.Nothing;
                return true;
            }
            bool isAllowed;
            if (RoleCache<T>.TryGetValue(plugin, out isAllowed, out requiredRoles)) return isAllowed;
            var role = ReflectionHelper.GetEnumValueAttribute<ComputerRoleAttribue, T>(plugin);
            if (role != null && role.Length > 0)
            {
                requiredRoles = role[0].RequiredRole;
                if (requiredRoles != JalderiaComputerRole.Nothing && (requiredRoles & ConfigRole) == 0) isAllowed = false;
            }
            // If two threads race on the same value, both compute the same answer and the first
            // entry added is kept.
            RoleCache<T>.TryAdd(plugin, isAllowed, requiredRoles);
            return isAllowed;
        }

        private static class RoleCache<T>
        {
            private static readonly ConcurrentDictionary<T, Tuple<bool, JalderiaComputerRole>> Cache = new ConcurrentDictionary<T, Tuple<bool, JalderiaComputerRole>>();

            internal static bool TryGetValue(T key, out bool isAllowed, out JalderiaComputerRole requiredRole)
            {
                Tuple<bool, JalderiaComputerRole> value;
                if (Cache.TryGetValue(key, out value))
                {
                    isAllowed = value.Item1;
                    requiredRole = value.Item2;
                    return true;
                }
                isAllowed = IsAllowedByDefault;
                requiredRole = DefaultRole;
                return false;
            }

            internal static void TryAdd(T key, bool isAllowed, JalderiaComputerRole requiredRoles)
            {
                Cache.TryAdd(key, new Tuple<bool, JalderiaComputerRole>(isAllowed, requiredRoles));
            }
        }
    }
}
