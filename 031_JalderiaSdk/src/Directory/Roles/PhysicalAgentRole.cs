namespace Jalderia.Sdk.Directory.Roles
{
    using System;

    using Jalderia.Base;

    /// <summary>
    /// Represents class that manages physical agent role.
    /// </summary>
    public class PhysicalAgentRole : ComputerRole
    {
        /// <summary>
        /// Each flag maps to one dependant role id in DependantRoles; a new feature flag needs a
        /// matching branch there.
        /// </summary>
        private bool vimVolumeApp;
        private bool linuxAgentApp;
        private bool hyperVApp;
        private bool exchange2K7App;
        private bool exchange2K10App;
        private bool recoveryEnvironment;
        private bool changedFilesTracking;

        public PhysicalAgentRole() 
            : base(ComputerRoleId.PhysicalAgent)
        {
        }

        /// <summary>
        /// Gets or sets value indicating whether volumes management feature is enabled
        /// </summary>
        public bool Volumes
        {
            get
            {
                lock (Latch)
                {
                    return this.vimVolumeApp;
                }
            }

            set
            {
                lock (Latch)
                {
                    if (this.vimVolumeApp != value)
                    {
                        this.vimVolumeApp = value;
                        IsDirty = true;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether linux agent management feature is enabled
        /// </summary>
        public bool LinuxAgent
        {
            get
            {
                lock (Latch)
                {
                    return this.linuxAgentApp;
                }
            }

            set
            {
                lock (Latch)
                {
                    if (this.linuxAgentApp != value)
                    {
                        this.linuxAgentApp = value;
                        IsDirty = true;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether Hyper-V management feature is enabled
        /// </summary>
        public bool HyperV
        {
            get
            {
                lock (Latch)
                {
                    return this.hyperVApp;
                }
            }

            set
            {
                lock (Latch)
                {
                    if (this.hyperVApp != value)
                    {
                        this.hyperVApp = value;
                        IsDirty = true;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether Exchange 2007 management feature is enabled
        /// </summary>
        public bool Exchange2007
        {
            get
            {
                lock (Latch)
                {
                    return this.exchange2K7App;
                }
            }

            set
            {
                lock (Latch)
                {
                    if (this.exchange2K7App != value)
                    {
                        this.exchange2K7App = value;
                        IsDirty = true;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether Exchange 2010 management feature is enabled
        /// </summary>
        public bool Exchange2010
        {
            get
            {
                lock (Latch)
                {
                    return this.exchange2K10App;
                }
            }

            set
            {
                lock (Latch)
                {
                    if (this.exchange2K10App != value)
                    {
                        this.exchange2K10App = value;
                        IsDirty = true;
                    }
                }
            }
        }

        public bool ChangedFilesTracking
        {
            get
            {
                lock (Latch)
                {
                    return changedFilesTracking;
                }
            }

            set
            {
                lock (Latch)
                {
                    if (this.changedFilesTracking != value)
                    {
                        this.changedFilesTracking = value;
                        IsDirty = true;
                    }
                }
            }
        }

        public bool RecoveryEnvironment
        {
            get
            {
                lock (Latch)
                {
                    return this.recoveryEnvironment;
                }
            }

            // Only code inside the assembly can switch the recovery environment, yet it still
            // counts toward dependant roles.
            internal set
            {
                lock (Latch)
                {
                    if (this.recoveryEnvironment != value)
                    {
                        this.recoveryEnvironment = value;
                        IsDirty = true;
                    }
                }
            }
        }

        /// <summary>
        /// Gets collection of roles that are dependant from current role
        /// </summary>
        internal override ComputerRoleId DependantRoles
        {
            get
            {
                ComputerRoleId depRoles;

                lock (Latch)
                {
                    // Base flags come first and the enabled features are ORed onto them, so
                    // features add bits and never clear base ones.
                    depRoles = base.DependantRoles; // return base dependant roles
                    
                    // if there were explicitly added vim volume role (e.g. the base role has been assigned), append the corresponding dependantID
                    if (this.Volumes)
                    {
                        depRoles |= ComputerRoleId.VimVolumeApp;
                    }

                    // if there were explicitly added linux agent role (e.g. the base role has been assigned), append the corresponding dependantID
                    if (this.LinuxAgent)
                    {
                        depRoles |= ComputerRoleId.LinuxAgentApp;
                    }

                    // if there were explicitly added Hyper-V role (e.g. the base role has been assigned), append the corresponding dependantID
                    if (this.HyperV)
                    {
                        depRoles |= ComputerRoleId.HyperVApp;
                    }

                    // if there were explicitly added Exchange 2007 role (e.g. the base role has been assigned), append the corresponding dependantID
                    if (this.Exchange2007)
                    {
                        depRoles |= ComputerRoleId.Exchange2K7App;
                    }

                    // if there were explicitly added Exchange 2010 role (e.g. the base role has been assigned), append the corresponding dependantID
                    if (this.Exchange2010)
                    {
                        depRoles |= ComputerRoleId.Exchange2K10App;
                    }

                    // if there were explicitly added Recovery Environment role (e.g. the base role has been assigned), append the corresponding dependantID
                    if (this.RecoveryEnvironment)
                    {
                        depRoles |= ComputerRoleId.RecoveryEnvironment;
                    }

                    // if there were explicitly added changed files tracking role (e.g. the base role has been assigned), append the corresponding dependantID
                    if (this.ChangedFilesTracking)
                    {
                        depRoles |= ComputerRoleId.ChangedFilesTracking;
                    }                    
                }

                return depRoles;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ComputerRole"/> has dependant roles.
        /// </summary>
        /// <value>
        /// <c>true</c> if  this instance has dependant roles; otherwise, <c>false</c>.
        /// </value>
        internal override bool HasDependantRoles
        {
            // Any flag, from the base or from an enabled feature, makes this true; with every
            // feature off and no base flags it is false.
            get { return this.DependantRoles != ComputerRoleId.None; }
        }
    }
}
