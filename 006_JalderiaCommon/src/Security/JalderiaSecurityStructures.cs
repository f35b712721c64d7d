/*
 * An account and role management contract for an authority, with each member tagged by the
 * permission required to call it. Reading the authority type is Anonymous, queries such as
 * GetPermission, Roles, GetRoleAccounts and GetAllUsers are ReadOnly, and every account or role
 * change is Editor. ValidateAccount alone has no AllowedRole attribute.
 */
using System.Collections.Generic;
using Jalderia.Base;
using System.Security.Principal;

namespace Jalderia.Common.Security
{
    public enum DefaultPermission
    {
        ClientActivated = 0,
        ServerActivated = 0x1f
    };

    public interface IAuthority
    {
        AuthorityType AuthorityType { [AllowedRole(Permission.Anonymous)] get; }

        [AllowedRole(Permission.ReadOnly)]
        Permission GetPermission(IIdentity identity);

        [AllowedRole(Permission.ReadOnly)]
        Permission GetPermission(string account);

        /// <summary>
        /// This is the only GetPermission overload that takes a password, and it also sets
        /// passwordExpired through an out parameter.
        /// </summary>
        [AllowedRole(Permission.ReadOnly)]
        Permission GetPermission(string authorityName, string account, string password, out bool passwordExpired);

        IEnumerable<AuthorityRole> Roles { [AllowedRole(Permission.ReadOnly)] get; }

        [AllowedRole(Permission.Editor)]
        void CreateAccount(string account, string password, string description, IEnumerable<string> roles);

        [AllowedRole(Permission.Editor)]
        void CreateAccount(string account, string password, IEnumerable<string> roles);

        /// <summary>
        /// DeleteAccount, DeleteRole and UnassignRole return bool, while the other changes return
        /// nothing or the created role.
        /// </summary>
        [AllowedRole(Permission.Editor)]
        bool DeleteAccount(string account);

        [AllowedRole(Permission.ReadOnly)]
        IEnumerable<string> GetRoleAccounts(string role);

        [AllowedRole(Permission.Editor)]
        void ChangeRoleDescription(string roleName, string newDescription);

        [AllowedRole(Permission.Editor)]
        void ChangeRoleName(string roleName, string newRoleName);

        [AllowedRole(Permission.Editor)]
        void UpdateRoles(IEnumerable<AuthorityRole> roles);

        [AllowedRole(Permission.Editor)]
        bool DeleteRole(string role);

        [AllowedRole(Permission.Editor)]
        void AssignRole(string account, string role);

        [AllowedRole(Permission.Editor)]
        bool UnassignRole(string account, string role);

        [AllowedRole(Permission.Editor)]
        AuthorityRole CreateRole(string role, Permission permission);

        [AllowedRole(Permission.Editor)]
        AuthorityRole CreateRole(string role, Permission permission, string groupName);

        /// <summary>
        /// There are four CreateRole overloads. Because createEmptyOnFail is optional and defaults
        /// to false, a call with role, description and permission binds here; a bool third argument
        /// selects the createEmpty overload, and a string third argument selects the groupName
        /// overload.
        /// </summary>
        [AllowedRole(Permission.Editor)]
        AuthorityRole CreateRole(string role, string description, Permission permission, bool createEmptyOnFail = false);

        [AllowedRole(Permission.Editor)]
        AuthorityRole CreateRole(string role, Permission permission, bool createEmpty);

        // Checks account against credentials store
        void ValidateAccount(string account, string password);

        // Returns all users administrated by this auhority
        [AllowedRole(Permission.ReadOnly)]
        IEnumerable<AuthorityUser> GetAllUsers();
    }
}
