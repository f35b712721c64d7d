/*
 * Exposes the Hyper-V backup selection of a PhysicalBackupPolicy, forwarding reads and writes of
 * Selection to the owning policy without keeping state of its own.
 */
using System.Collections.Generic;
using Jalderia.Base;
using Jalderia.Common;

namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// Represents the HyperV archiving section of the <see cref="PhysicalBackupPolicy"/> object
    /// </summary>
    public sealed class HyperVProtection
    {
        /// <summary>
        /// The owning backup policy, set once by the internal constructor.
        /// </summary>
        private readonly PhysicalBackupPolicy backupPolicy;

        internal HyperVProtection(PhysicalBackupPolicy backupPolicy)
        {
            this.backupPolicy = backupPolicy;
        }

        public IEnumerable<MetaItemSelection<HyperVMetaItemFields>> Selection
        {
            get
            {
                return backupPolicy.HyperVSelection;
            }

            set
            {
                backupPolicy.HyperVSelection = value;
            }
        }
    }
}
