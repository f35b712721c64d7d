namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// Represents SharePoint recovery.
    /// </summary>
    public sealed class SharePointRecovery 
    {
        /// <summary>
        /// RestoreParameters reads and writes the recovery policy's SharePointRecoveryParameters
        /// directly; this object keeps no state.
        /// </summary>
        private readonly PhysicalRecoveryPolicy recoveryPolicy;

        /// <summary>
        /// Create instance of <see cref="SharePointRecovery"/>
        /// </summary>
        /// <param name="recoveryPolicy">Recovery policy.</param>
        internal SharePointRecovery(PhysicalRecoveryPolicy recoveryPolicy)
        {
            this.recoveryPolicy = recoveryPolicy;
        }

        /// <summary>
        /// Gets or set SharePoint recovery rule.
        /// </summary>
        public SharePointRestoreRule RestoreParameters
        {
            get { return recoveryPolicy.SharePointRecoveryParameters; }
            set { recoveryPolicy.SharePointRecoveryParameters = value; }
        }
    }
}
