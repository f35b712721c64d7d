using System.Collections;
using System.Collections.Generic;
using Jalderia.Common;

namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// Implements SQL protection methods adaptor.
    /// </summary>
    public sealed class SqlProtection
    {
        private readonly PhysicalBackupPolicy backupPolicy;

        internal SqlProtection(PhysicalBackupPolicy backupPolicy)
        {
            // The policy is not null-checked; a null argument fails on first property access.
            this.backupPolicy = backupPolicy;
        }

        /// <summary>
        /// Gets or sets SQL Server protection rules.
        /// </summary>
        public IEnumerable<SqlServerProtectionRule> SqlServerProtectionRules
        {
            // Pure pass-through, so reads and writes go to the owning backup policy's SQL rules.
            get { return backupPolicy.SqlBackupRules; }
            set { backupPolicy.SqlBackupRules = value; }
        }
    }
}
