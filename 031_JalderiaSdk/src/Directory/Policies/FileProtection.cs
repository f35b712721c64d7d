/*
 * Exposes the file backup settings of a PhysicalBackupPolicy. It keeps no state of its own, and
 * every get and set goes straight to the owning policy, so changes made here show up on that
 * policy and the other way round.
 */
using System.Collections.Generic;
using Jalderia.Base;
using Jalderia.Common;

namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// Represents the file archiving section of the <see cref="PhysicalBackupPolicy"/> object
    /// </summary>
    public sealed class FileProtection
    {
        /// <summary>
        /// The owning policy, fixed at construction; both properties read and write through it.
        /// </summary>
        private readonly PhysicalBackupPolicy backupPolicy;

        internal FileProtection(PhysicalBackupPolicy backupPolicy)
        {
            this.backupPolicy = backupPolicy;
        }

        public IEnumerable<FileGroup> FileGroup
        {
            get
            {
                return backupPolicy.FileGroupProtection;
            }

            set
            {
                backupPolicy.FileGroupProtection = value;
            }
        }

        public IEnumerable<MetaItemSelection<FileMetaItemFields>> Selection
        {
            get
            {
                return backupPolicy.FileSelection;
            }

            set
            {
                backupPolicy.FileSelection = value;
            }
        }
    }
}
