namespace Jalderia.Sdk.Directory.Roles
{
    using System.Linq;

    using Jalderia.Base;
    using Jalderia.Base.Tracing;

    /// <summary>
    /// Represents class that manages esx agent roles.
    /// </summary>
    public sealed class EsxAgentRole : ComputerRole
    {        
        /// <summary>
        /// Holds value that indicates of whether current esx role is esx coordinator
        /// </summary>
        private bool esxBridge;

        /// <summary>
        /// The EsxAgent id is fixed here; the coordinator flag adds EsxBridge on top of it.
        /// </summary>
        public EsxAgentRole()
            : base(ComputerRoleId.EsxAgent)
        {
        }

        /// <summary>
        /// Gets or sets value indicating whether esx bridge feature is enabled
        /// </summary>
        public bool Coordinator
        {
            get
            {
                lock (this.Latch)
                {
                    return this.esxBridge;
                }
            }
            
            set
            {
                lock (this.Latch)
                {
                    // Dirty is set only on a real change, so writing the same value again leaves
                    // the role clean.
                    if (this.esxBridge != value)
                    {
                        this.esxBridge = value;
                        this.IsDirty = true;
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

                lock (this.Latch)
                {
                    depRoles = base.DependantRoles;

                    // The Coordinator getter takes Latch again; Monitor locks are re-entrant, so
                    // this nested lock does not deadlock.
                    if (this.Coordinator)
                    {
                        depRoles |= ComputerRoleId.EsxBridge;
                    }
                }

                return depRoles;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="EsxAgentRole"/> has dependant roles.
        /// </summary>
        /// <value>
        /// <c>true</c> if  this instance has dependant roles; otherwise, <c>false</c>.
        /// </value>
        internal override bool HasDependantRoles
        {
            get
            {
                // True only when EsxBridge is present. Other flags from the base dependant roles
                // alone do not count here, unlike PhysicalAgentRole.
                return this.DependantRoles.HasFlag(ComputerRoleId.EsxBridge);
            }
        }
    }
}
