using Jalderia.Base;
using Jalderia.Common;
using Jalderia.Sdk.Searching;

namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// Represents the HyperV recovery section of the <see cref="PhysicalRecoveryPolicy"/> object
    /// </summary>
    public sealed class HyperVRecovery
    {
        /// <summary>
        /// A thin view over the recovery policy. Every member reads or writes the policy directly.
        /// </summary>
        private readonly PhysicalRecoveryPolicy recoveryPolicy;

        internal HyperVRecovery(PhysicalRecoveryPolicy recoveryPolicy)
        {
            this.recoveryPolicy = recoveryPolicy;
        }

        /// <summary>
        /// Restore To A Different Location
        /// </summary>
        public HyperVRecoveryDestination HyperVRecoveryDestination
        {
            get
            {
                return recoveryPolicy.HyperVRecoveryDestination;
            }

            set
            {
                recoveryPolicy.HyperVRecoveryDestination = value;
            }
        }

        /// <summary>
        /// Restores a virtual machine with the specified new name
        /// </summary>
        public string VirtualMachineName
        {
            get
            {
                return recoveryPolicy.VirtualMachineName;
            }

            set
            {
                recoveryPolicy.VirtualMachineName = value;
            }
        }

        /// <summary>
        /// Restores a virtual machine and automatically starts it up after the recovery process is completed
        /// </summary>
        public bool VmAutoPowerOn
        {
            get
            {
                return recoveryPolicy.VmAutoPowerOn;
            }

            set
            {
                recoveryPolicy.VmAutoPowerOn = value;
            }
        }

        /// <summary>
        /// Restores the latest recovery point of the virtual machine as a checkpoint
        /// </summary>
        public bool VmRestoreAsCheckpoint
        {
            get
            {
                return recoveryPolicy.VmRestoreAsCheckpoint;
            }

            set
            {
                recoveryPolicy.VmRestoreAsCheckpoint = value;
            }
        }

        /// <summary>
        /// Automatically registers a restored virtual machine as a cluster resource
        /// </summary>
        public bool VmRegisterClusterRole
        {
            get
            {
                return recoveryPolicy.VmRegisterClusterRole;
            }

            set
            {
                recoveryPolicy.VmRegisterClusterRole = value;
            }
        }
    }
}
