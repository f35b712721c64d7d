namespace Jalderia.Common.Security
{
    using System;

    /// <summary>
    /// Атрибут для указания группы ролий
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class JalderiaRoleGroupAttribute : Attribute
    {
        /// <summary>
        /// Any string is accepted, including null.
        /// </summary>
        public readonly string GroupName;

        /// <summary>
        /// AllowMultiple is false, so each target carries at most one role-group attribute.
        /// </summary>
        public JalderiaRoleGroupAttribute(string name)
        {
            this.GroupName = name;
        }
    }

    /// <summary>
    /// Атрибут для указания привилегированной группы ролий - позволяющей распоряжатся или ролями 
    /// (в случае добавления роли только из этой группы) или пользователем (в случае добавления роли не из этой группы)
    /// </summary>
    public class JalderiaMainAdminRoleGroupAttribute : JalderiaRoleGroupAttribute
    {
        /// <summary>
        /// Inherits the attribute usage of its base, so it cannot be stacked with
        /// JalderiaRoleGroupAttribute on the same target.
        /// </summary>
        public JalderiaMainAdminRoleGroupAttribute(string name) : base(name) { }
    }
}
