using System;

namespace Jalderia.Common.Security
{
    /// <summary>
    /// Allowed role attribute is intended to specify constraint on call of secure code elements for specific role
    /// If method declares allowed role and current calling user role is not permitted, then SecurityExeption will be thrown
    /// </summary>
    /// <remarks>When mutiple attributes are specified on the same method, then SecurityExeption will be thrown if current user role is NOT on every attribute list of allowed roles.
    /// This logic is to prevent erroneus setting attribute on every method in assembly section (once for constructor, second for call).
    /// <see cref="AllowedRolesDemand"/></remarks>
    [AttributeUsage(
                    AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | 
                    AttributeTargets.Property | AttributeTargets.Event , 
                    Inherited = true, AllowMultiple = false)]
    public sealed class AllowedRoleAttribute : Attribute
    {
        /// <summary>
        /// AllowMultiple is false, so the intersection of several role lists described above cannot
        /// happen on one element through this attribute.
        /// </summary>
        private readonly Permission permission;

        /// <summary>
        /// Defines attribute for secure invocation
        /// </summary>
        /// <param name="permission">Permission for secure invocation</param>
        public AllowedRoleAttribute(Permission permission)
        {
            this.permission = permission;
        }

        /// <param name="permission">Default permission for secure invocation</param>
        public AllowedRoleAttribute(DefaultPermission permission)
            : this((Permission)permission)
        {
        }

        /// <summary>
        /// Permission required for secure invocation
        /// </summary>
        public Permission Permission
        {
            get { return permission; }
        }
    }
}
