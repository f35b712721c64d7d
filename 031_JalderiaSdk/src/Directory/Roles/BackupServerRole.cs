/*
 * Models a computer's backup-server role as six on/off options, each adding a storage medium or a
 * recovery feature to the server. Every option is read and written while holding the base class's
 * Latch lock. A write that changes an option's value sets IsDirty. DependantRoles combines the
 * base class's flags with one flag for each option that is on, and HasDependantRoles reports
 * whether any of those six flags ends up set.
 */
using Jalderia.Base;

namespace Jalderia.Sdk.Directory.Roles
{
    ///<summary>
    /// Represents a Backup Server role for the computer
    ///</summary>
    public class BackupServerRole : ComputerRole
    {
        /// <summary>
        /// Each field backs one public property and is only read or written while Latch is held.
        /// All six start false, so a new role adds no dependant flags of its own.
        /// </summary>
        private bool esxStorageMedium;
        private bool gdiStorageMedium;
        private bool remoteStorageMedium;
        private bool removableStorageMedium;
        private bool nfsServer;
        private bool granularRecovery;

        /// <summary>
        /// Passes ComputerRoleId.BackupServer to the base so the role carries that id.
        /// </summary>
        public BackupServerRole() : base(ComputerRoleId.BackupServer)
        {
        }

        ///<summary>
        /// Adds additional storage medium for ESX type (virtual machine) source computers to the server
        ///</summary>
        public bool Esx
        {
            get
            {
                lock (Latch)
                {
                    return esxStorageMedium;
                }
            }
            set
            {
                lock (Latch)
                {
                    // Comparing first means that setting the current value again leaves IsDirty
                    // untouched. Only a real change, such as false to true, marks the role as
                    // modified. The other five setters follow the same rule.
                    if (esxStorageMedium != value)
                    {
                        esxStorageMedium = value;
                        IsDirty = true;
                    }
                }
            }
        }

        ///<summary>
        /// Adds additional storage medium for GDI to the server
        ///</summary>
        public bool Gdi
        {
            get
            {
                lock (Latch)
                {
                    return gdiStorageMedium;
                }
            }
            set
            {
                lock (Latch)
                {
                    if (gdiStorageMedium != value)
                    {
                        gdiStorageMedium = value;
                        IsDirty = true;
                    }
                }
            }
        }

        ///<summary>
        /// Adds additional storage medium for such storage providers as SAN, iSCSI and FibreChannel to the server
        ///</summary>
        public bool Remote
        {
            get
            {
                lock (Latch)
                {
                    return remoteStorageMedium;
                }
            }
            set
            {
                lock (Latch)
                {
                    if (remoteStorageMedium != value)
                    {
                        remoteStorageMedium = value;
                        IsDirty = true;
                    }
                }
            }
        }

        /// <summary>
        /// Backs removableStorageMedium with the same locking and change-only dirty rule as the
        /// other options.
        /// </summary>
        public bool Removable
        {
            get
            {
                lock (Latch)
                {
                    return removableStorageMedium;
                }
            }
            set
            {
                lock (Latch)
                {
                    if (removableStorageMedium != value)
                    {
                        removableStorageMedium = value;
                        IsDirty = true;
                    }
                }
            }
        }

        ///<summary>
        /// Adds additional storage medium for NFS (network file sharing) to the server
        ///</summary>
        public bool Nfs
        {
            get
            {
                lock (Latch)
                {
                    return nfsServer;
                }
            }
            set
            {
                lock (Latch)
                {
                    if (nfsServer != value)
                    {
                        nfsServer = value;
                        IsDirty = true;
                    }
                }
            }
        }

        ///<summary>
        /// Adds the special support of granular recovery for EXCH (Exchange 2000),
        /// MSSQL (MS SQL), Oracle servers to the server
        ///</summary>
        public bool GranularRecovery
        {
            get
            {
                lock (Latch)
                {
                    return granularRecovery;
                }
            }
            set
            {
                lock (Latch)
                {                    
                    // Same check as the other setters: IsDirty is set only when granularRecovery
                    // actually changes.
                    if (granularRecovery != value)
                    {
                        granularRecovery = value;
                        IsDirty = true;
                    }
                }
            }
        }

        internal override ComputerRoleId DependantRoles
        {
            get
            {
                lock (Latch)
                {
                    // Starts from the base class's flags so that any dependants it contributes are
                    // kept, then ORs in one flag per option that is on. The property getters lock
                    // Latch again while it is already held, which C# allows because the lock is
                    // reentrant on the same thread.
                    ComputerRoleId dependantRoles = base.DependantRoles;
                    if (this.Esx) dependantRoles |= ComputerRoleId.Esx;
                    if (Gdi) dependantRoles |= ComputerRoleId.Gdi;
                    if (Remote) dependantRoles |= ComputerRoleId.Remote;
                    if (Removable) dependantRoles |= ComputerRoleId.Removable;
                    if (Nfs) dependantRoles |= ComputerRoleId.Nfs;
                    if (GranularRecovery) dependantRoles |= ComputerRoleId.GranularRecovery;
                
                    // With only Esx and Nfs on, this returns the base flags | ComputerRoleId.Esx |
                    // ComputerRoleId.Nfs.
                    return dependantRoles;
                }
            }
        }

        internal override bool HasDependantRoles
        {
            get
            {
                // Recomputes DependantRoles for each test and returns true as soon as any of the
                // six option flags is present. That includes a flag supplied by the base class
                // even when the matching option is off. With all options off and none of these
                // flags coming from the base, it returns false.
                if (DependantRoles.HasFlag(ComputerRoleId.Esx) ||
                    DependantRoles.HasFlag(ComputerRoleId.Gdi) ||
                    DependantRoles.HasFlag(ComputerRoleId.Remote) ||
                    DependantRoles.HasFlag(ComputerRoleId.Removable) ||
                    DependantRoles.HasFlag(ComputerRoleId.Nfs) ||
                    DependantRoles.HasFlag(ComputerRoleId.GranularRecovery))
                    return true;

                return false;
            }
        }
    }
}
