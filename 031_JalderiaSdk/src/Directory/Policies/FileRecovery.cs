/*
 * Exposes the file restore settings of a PhysicalRecoveryPolicy, forwarding each property to the
 * owning policy without keeping any state of its own.
 */
using System.Collections.Generic;
using System.Linq;
using Jalderia.Base;
using Jalderia.Common;

namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// Represents the file recovery section of the <see cref="PhysicalRecoveryPolicy"/> object
    /// </summary>
    public sealed class FileRecovery
    {
        /// <summary>
        /// The owning recovery policy; all three properties read and write it.
        /// </summary>
        private readonly PhysicalRecoveryPolicy recoveryPolicy;

        internal FileRecovery(PhysicalRecoveryPolicy recoveryPolicy)
        {
            this.recoveryPolicy = recoveryPolicy;
        }

        public IEnumerable<string> FileDestination
        {
            get
            {
                return recoveryPolicy.FileDestination;
            }

            set
            {
                // The sequence is copied into an array when set, so later changes to the caller's
                // collection don't reach the policy; null passes through unchanged.
                recoveryPolicy.FileDestination = value != null ? value.ToArray() : null;
            }
        }

        public bool ReplaceFilesOnRestart
        {
            get
            {
                return recoveryPolicy.ReplaceFilesOnRestart;
            }

            set
            {
                recoveryPolicy.ReplaceFilesOnRestart = value;
            }
        }

        public IEnumerable<MetaItemSelection<FileMetaItemFields>> Selection
        {
            get
            {
                return recoveryPolicy.FileSelection;
            }

            set
            {
                recoveryPolicy.FileSelection = value;
            }
        }
    }
}
