/*
 * Adapts a physical recovery policy for SQL Server restore; the property reads and writes the
 * wrapped policy's SqlRecoveryParameters directly and keeps no state of its own.
 */
using Jalderia.Common;

namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// Class represents SOL restore operation.
    /// </summary>
    public sealed class SqlRecovery
    {
        private readonly PhysicalRecoveryPolicy recoveryPolicy;

        internal SqlRecovery(PhysicalRecoveryPolicy recoveryPolicy)
        {
            this.recoveryPolicy = recoveryPolicy;
        }

        /// <summary>
        /// SQL Recovery parameters.
        /// </summary>
        public SqlServerRestoreRule RestoreParameters
        {
            get { return recoveryPolicy.SqlRecoveryParameters; }
            // The value is stored on the shared policy, so every SqlRecovery built over it sees
            // the change.
            set { recoveryPolicy.SqlRecoveryParameters = value; }
        }
    }
}
