namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// Represents System State protection.
    /// </summary>
    public sealed class SystemStateProtection 
    {
        /// <summary>
        /// Every read and write of Enabled goes to this policy's SystemState, so this object keeps
        /// no state of its own.
        /// </summary>
        private readonly PhysicalBackupPolicy backupPolicy;
        
        /// <summary>
        /// Create instance of <see cref="SystemStateProtection"/>
        /// </summary>
        /// <param name="backupPolicy">Backup policy.</param>
        internal SystemStateProtection(PhysicalBackupPolicy backupPolicy)
        {
            this.backupPolicy = backupPolicy;
        }

        /// <summary>
        /// Gets or set systemState enabled flag.
        /// </summary>
        public bool Enabled
        {
            // Reflects the backup policy's current SystemState value on every read.
            get { return backupPolicy.SystemState; }
            set { backupPolicy.SystemState = value; }
        }
    }
}
