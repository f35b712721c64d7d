namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// Represents SharePoint protection.
    /// </summary>
    public sealed class SharePointProtection 
    {
        /// <summary>
        /// SharePointProtectionRule reads and writes the backup policy's SharePointBackupRule
        /// directly; this object keeps no state of its own.
        /// </summary>
        private readonly PhysicalBackupPolicy backupPolicy;

        /// <summary>
        /// Create instance of <see cref="SharePointProtection"/>
        /// </summary>
        /// <param name="backupPolicy">Backup policy.</param>
        internal SharePointProtection(PhysicalBackupPolicy backupPolicy)
        {
            this.backupPolicy = backupPolicy;
        }

        /// <summary>
        /// Gets or set SharePoint protection rule.
        /// </summary>
        public MsSharePointProtectionRule SharePointProtectionRule
        {
            get { return backupPolicy.SharePointBackupRule; }
            set { backupPolicy.SharePointBackupRule = value; }
        }
    }
}
