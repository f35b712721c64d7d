using System.Collections.Generic;
using Jalderia.Base;

namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// Linux protection options.
    /// </summary>
    public sealed class LinuxProtection
    {
        /// <summary>
        /// Every property below delegates to this policy, so reads and writes go straight to its
        /// rules; this class holds no state of its own.
        /// </summary>
        private readonly PhysicalBackupPolicy backupPolicy;

        internal LinuxProtection(PhysicalBackupPolicy backupPolicy)
        {
            // Internal so the wrapper is only created by the physical policy it belongs to.
            this.backupPolicy = backupPolicy;
        }

        /// <summary>
        /// Get or sets collection of excluded files.
        /// </summary>
        public IEnumerable<MetaItemSelection<FileMetaItemFields>> FileExclusion
        {
            get { return backupPolicy.FileExclusion; }
            set { backupPolicy.FileExclusion = value; }
        }

        /// <summary>
        /// Get or sets collection of excluded file groups.
        /// </summary>
        public IEnumerable<FileGroup> FileGroupExclusion
        {
            get { return backupPolicy.FileGroupExclusion; }
            set { backupPolicy.FileGroupExclusion = value; }
        }

        /// <summary>
        /// Gets or sets script filepath, that will be excecuted on target after backup completion.
        /// </summary>
        public string PostBackupScript
        {
            get { return backupPolicy.PostBackupScript; }
            set { backupPolicy.PostBackupScript = value; }
        }

        /// <summary>
        /// Gets or sets script filepath, that will be excecuted on target before backup begins.
        /// </summary>
        public string PreBackupScript
        {
            get { return backupPolicy.PreBackupScript; }
            set { backupPolicy.PreBackupScript = value; }
        }

        /// <summary>
        /// Get or sets collection of selected protected items.
        /// </summary>
        public IEnumerable<MetaItemSelection<LinuxMetaItemFields>> Selection
        {
            get { return backupPolicy.LinuxSelection; }
            // Maps to LinuxSelection on the policy, not to its general selection.
            set { backupPolicy.LinuxSelection = value; }
        }

    }
}
