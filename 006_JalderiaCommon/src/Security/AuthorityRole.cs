using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalderia.Common.Security
{
    /// <summary>
    /// Holds authority role object
    /// </summary>
    [Serializable]
    public class AuthorityRole : AuthorityContainer
    {
        /// <summary>
        /// Role's description
        /// </summary>
        public String Description { get; private set; }

        /// <summary>
        /// Accounts collection connected to role
        /// </summary>
        public IEnumerable<String> Accounts { get; private set; }

        public bool UserCreated { get; private set; }

        public String Group { get; private set; }

        /// <summary>
        /// Initializes Authority Pair object with specified data
        /// </summary>
        /// <param name="name">Pair's identifier</param>
        /// <param name="description">Pair's description</param>
        /// <param name="permission">Pair's permission</param>
        /// <param name="accounts">Authority accounts collection</param>
        public AuthorityRole(String name, String description, Permission permission, IEnumerable<String> accounts)
        {
            // Each call creates a new Guid, so two roles built with the same name are distinct.
            // Use the guid overloads to keep the identity of an existing role.
            this.Init(name, description, permission, accounts, Guid.NewGuid(), false, string.Empty);
        }

        /// <summary>
        /// Initializes Authority Pair object with specified data and GUID
        /// </summary>
        /// <param name="name">Pair's identifier</param>
        /// <param name="description">Pair's description</param>
        /// <param name="permission">Pair's permission</param>
        /// <param name="accounts">Authority accounts collection</param>
        /// <param name="guid">Authority pair's guid</param>
        public AuthorityRole(String name, String description, Permission permission, IEnumerable<String> accounts, Guid guid)
        {
            this.Init(name, description, permission, accounts, guid, false, string.Empty);
        }

        public AuthorityRole(String name, String description, Permission permission, IEnumerable<String> accounts, Guid guid, bool userCreated)
        {
            this.Init(name, description, permission, accounts, guid, userCreated, string.Empty);
        }

        public AuthorityRole(String name, String description, Permission permission, IEnumerable<String> accounts, Guid guid, bool userCreated, string group)
        {
            this.Init(name, description, permission, accounts, guid, userCreated, group);
        }

        /// <summary>
        /// All constructors route here. The shorter overloads default userCreated to false and
        /// group to an empty string.
        /// </summary>
        private void Init(String name, String description, Permission permission, IEnumerable<String> accounts, Guid guid, bool userCreated, string group)
        {
            this.Guid = guid;
            this.Name = name;
            this.Permission = permission;
            this.Description = description;
            // Copied to an array, so later changes to the caller's sequence are not reflected.
            // Null becomes empty, so Accounts is never null.
            this.Accounts = accounts == null ? new String[0] : accounts.ToArray();
            this.UserCreated = userCreated;
            this.Group = group;
        }
    }
}
