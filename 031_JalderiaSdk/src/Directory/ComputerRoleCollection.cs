namespace Jalderia.Sdk.Directory
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using Jalderia.Base;
    using Jalderia.Base.Tracing;
    using Jalderia.Sdk.Directory.Roles;

    /// <summary>
    /// Represents collection of computer roles
    /// </summary>
    public class ComputerRoleCollection : IList<ComputerRole>
    {
        /// <summary>
        /// List of computer roles
        /// </summary>
        private List<ComputerRole> roles;

        /// <summary>
        /// The list is built on first use from the role flags of the computer's info.
        /// </summary>
        internal ComputerRoleCollection(Computer computer)
        {
            this.IsDirty = false;
            this.Computer = computer;
        }

        /// <summary>
        /// Current count of Computer roles in collection
        /// </summary>
        public int Count
        {
            // Count always reflects the live list; the empty private setter discards writes, so
            // Count++ and Count-- change nothing.
            get { return this.Roles.Count; }

            private set { }
        }

        /// <summary>
        /// Indicates whether collection is read only
        /// </summary>
        public bool IsReadOnly
        {
            get { return this.Roles.IsReadOnly; }
        }

        /// <summary>
        /// Computer to which this collection of roles is assigned to
        /// </summary>
        public Computer Computer { get; private set; }

        /// <summary>
        /// Indicates whether collection is modified
        /// </summary>
        public bool IsDirty { get; internal set; }

        /// <summary>
        /// Gets or sets roles list.
        /// </summary>
        /// <value>The roles list.</value>
        private IList<ComputerRole> Roles
        {
            get
            {
                if (this.roles == null)
                {
                    Jalderia.Common.JalderiaComputerRole flags = this.Computer.RoleFlags;
                    this.Roles = new ComputerRole[]
                        {
                            new AdminServerRole(), new BackupServerRole(), new PhysicalAgentRole(), new EsxAgentRole(),
                            new SibStorageRole(), new WebServiceRole(), new ApplianceRole()
                        }.Where(role => flags.HasFlag((Jalderia.Common.JalderiaComputerRole)role.Id)).ToList();
                }
                return this.roles;
            }

            set
            {
                // ToList takes a separate list, so later changes to the source sequence do not
                // reach this collection.
                this.roles = value.ToList();
            }
        }

        #region IList<ComputerRole> Members

        /// <summary>
        /// Gets or sets Computer role with specified index
        /// </summary>
        /// <param name="index">Index of role in collection</param>        
        /// <returns>Computer role</returns>
        public ComputerRole this[int index]
        {
            get
            {
                return this.Roles[index];
            }

            set
            {
                try
                {
                    // Null is refused before the lock, so a null slot never appears and the trace
                    // below can read Id.
                    if (value == null)
                        {
                        throw new ArgumentNullException("value");
                    }

                    // The lock is on this instance, so any outside code locking the same
                    // collection blocks the setter.
                    lock (this)
                    {
                        // Unlike Add, no duplicate-id check runs here, so two entries can end up
                        // with the same Id.
                        this.Roles[index] = value;
                        this.IsDirty = true;

                        Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "computer role has been assigned, role id:{0}", this.Roles[index].Id);
                    }
                }
                catch (Exception e)
                {
                    Infrastructure.TraceSource.TraceException(TraceEventType.Error, e, "cannot assign computer role, role");
                    throw;
                }
            }
        }

        /// <summary>
        /// Adds specified role to the computer
        /// </summary>
        /// <param name="role">Role</param>
        public void Add(ComputerRole role)
        {
            try
            {
                if (role == null) { throw new ArgumentNullException("role"); }
                // None is the empty role id and would match every entry in ContainsById through
                // HasFlag, so it is refused.
                if (role.Id == ComputerRoleId.None) { throw new ArgumentException(string.Format("role identifier {0} is not allowed", role.Id), "role"); }

                lock (this)
                {
                    // Ids are unique in the list; the lookup and the add share one lock so two
                    // callers cannot both pass the check.
                    ComputerRole existingRole = this.Roles.FirstOrDefault(r => r.Id == role.Id);

                    if (existingRole != null)
                    {
                        throw new ApplicationException(string.Format("Computer already has role with specified id: {0}", existingRole.Id));
                    }

                    this.Roles.Add(role);
                    this.IsDirty = true;

                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "new computer role has been added to the collection, role id:{0}", role.Id);
                }
            }
            catch (Exception e)
            {
                // The role may be null here, since the null check itself can be the thrown
                // exception.
                Infrastructure.TraceSource.TraceException(TraceEventType.Error, e, "cannot add computer role, role id:{0}", role != null ? role.Id.ToString() : "null");
                throw;
            }
        }

        /// <summary>
        /// Inserts role at specified index
        /// </summary>
        /// <param name="index">Index</param>
        /// <param name="role">Role</param>
        public void Insert(int index, ComputerRole role)
        {
            // Indexes from 0 to Count are accepted; Count appends at the end.
            if (index >= 0 && index <= this.Count)
            {
                if (index <= this.Count && index >= 0)
                {
                    this.roles.Add(role);

                    for (int i = this.Count - 1; i > index; i--)
                    {
                        this.roles[i] = this.roles[i - 1];
                    }

                    this.roles[index] = role;
                }
            }

            this.IsDirty = true;
        }

        /// <summary>
        /// Determines whether list contains the specified role. 
        /// </summary>
        /// <param name="role">Role</param>
        /// <returns>True if contains; false otherwise</returns>
        public bool Contains(ComputerRole role)
        {
            // A null role throws NullReferenceException here rather than returning false.
            return this.ContainsById(role.Id);
        }

        /// <summary>
        /// Determines whether list contains role with the specified id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>
        /// <c>true</c> if list contains role with the specified id; otherwise, <c>false</c>.
        /// </returns>
        public bool ContainsById(ComputerRoleId id)
        {
            bool result = false;

            for (int i = 0; i < this.Count; i++)
            {
                // Matches the role's own id or any flag in its dependant roles, e.g. asking for
                // VimVolumeApp is true when a PhysicalAgentRole has Volumes on.
                if (this.roles[i].Id == id ||
                    (this.roles[i].HasDependantRoles &&
                     this.roles[i].DependantRoles.HasFlag(id)))
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Determines role index in collection
        /// </summary>
        /// <param name="role">Role</param>
        /// <returns>Role index; -1 otherwise</returns>
        public int IndexOf(ComputerRole role)
        {
            int result = -1;

            for (int i = 0; i < this.Count; i++)
            {
                // Compares by Id, not by reference, so a different instance with the same Id gives
                // that entry's index.
                if (this.roles[i].Id == role.Id)
                {
                    result = i;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Removes specified role  from collection
        /// </summary>
        /// <param name="role">Role to revoke</param>
        /// <returns>True if role revoked; false otherwise</returns>
        public bool Remove(ComputerRole role)
        {
            try
            {
                // IndexOf returns -1 when absent, which gives false. A thrown exception, such as
                // a null role, also gives false.
                int index = this.IndexOf(role);

                if (index < 0)
                {
                    return false;
                }

                this.RemoveAt(index);
            }
            catch (Exception)
            {
                return false;
            }

            this.IsDirty = true;

            return true;
        }

        /// <summary>
        /// Removes role with the specified id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>
        ///   <c>true</c> if role with specified id was successfully removed; otherwise, <c>false</c>.
        /// </returns>
        public bool RemoveById(ComputerRoleId id)
        {
            try
            {
                // This searches by exact Id only; a role reached only through dependant flags is
                // not found. When no role matches, r is null, IndexOf throws, and false is
                // returned.
                ComputerRole r
                    = this.FirstOrDefault(e => e.Id == id);

                this.RemoveAt(this.IndexOf(r));
            }
            catch (Exception)
            {
                return false;
            }

            this.IsDirty = true;

            return true;
        }

        /// <summary>
        /// Removes role at specified index
        /// </summary>
        /// <param name="index">Index</param>
        public void RemoveAt(int index)
        {
            if (index >= 0 && index < this.Count)
            {
                // Shifts later entries one slot left, e.g. removing index 1 of [A,B,C] leaves
                // [A,C,C] before the last slot is dropped.
                for (int i = index; i < this.Count - 1; i++)
                {
                    this.roles[i] = this.roles[i + 1];
                }

                // Remove deletes the first entry equal to the last item; after the shift that can
                // be an earlier slot holding the same reference as the final one.
                this.roles.Remove(this.roles.Last());
                this.Count--;
            }
        }

        /// <summary>
        /// Revokes all computer roles form the collection
        /// </summary>
        public void Clear()
        {
            this.Roles.Clear();
            this.IsDirty = true;
        }

        /// <summary>
        /// Copies collection to array
        /// </summary>
        /// <param name="array">Array</param>
        /// <param name="index">Index in array</param>
        public void CopyTo(ComputerRole[] array, int index)
        {
            int j = index;

            for (int i = 0; i < this.Count; i++)
            {
                // Throws when the array is shorter than index plus Count; entries copied before
                // that point stay written.
                array.SetValue(this.roles[i], j);
                j++;
            }
        }

        public IEnumerator<ComputerRole> GetEnumerator()
        {
            return this.Roles.GetEnumerator();
        }

#endregion

#region Implementation of IEnumerable

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.Roles.GetEnumerator();
        }

#endregion

        /// <summary>
        /// Creates the role.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        /// <returns>Computer role instance</returns>
        private ComputerRole CreateRole(ComputerRoleId roleId)
        {
            // Maps a role id to its specialised class; ids with no class of their own get a plain
            // ComputerRole.
            ComputerRole role;

            switch (roleId)
            {
                case ComputerRoleId.AdminServer:
                    {
                        role = new AdminServerRole();
                        break;
                    }
                case ComputerRoleId.BackupAgent:
                    {
                        role = new BackupServerRole();
                        break;
                    }
                case ComputerRoleId.PhysicalAgent:
                    {
                        role = new PhysicalAgentRole();
                        break;
                    }
                case ComputerRoleId.EsxAgent:
                    {
                        role = new EsxAgentRole();
                        break;
                    }
                default:
                    {
                        role = new ComputerRole(roleId);
                        break;
                    }
            }

            return role;
        }
    }
}
