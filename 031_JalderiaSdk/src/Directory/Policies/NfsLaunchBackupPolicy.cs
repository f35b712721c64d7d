/*
 * Exposes the settings of an NFS launch-backup virtualization policy as properties. Each setting
 * is stored as a rule of the underlying policy, keyed by a JalderiaPolicyRuleType. Every accessor
 * holds SyncRoot while it reads or writes its rule. Every setter also marks the policy dirty and
 * then, after the lock is released, raises NotifyPropertyChanged with the property's name, so
 * change handlers run without SyncRoot held. The command given to the base constructor is fixed to
 * VirtualizationCommands.LaunchBackup.
 */
using System;

using Jalderia.Common;
using Jalderia.Sdk.Messaging;


using String = System.String;

namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// NFS Launch Backup Policy class.
    /// </summary>
    internal sealed class NfsLaunchBackupPolicy : NfsVirtualizationPolicy
    {
        /// <summary>
        /// Static type constructor.
        /// </summary>
        static NfsLaunchBackupPolicy()
        {
            // Raise this property in case when Storage object was changed
            InfrastructureObservableObject.AddRaisedProperties(typeof(NfsLaunchBackupPolicy));
        }

        /// <summary>
        /// Initializes new instance of NfsLaunchBackupPolicy
        /// </summary>
        /// <param name="infrastructure">Infrastructure.</param>
        public NfsLaunchBackupPolicy(Infrastructure infrastructure)
            : base(infrastructure, VirtualizationCommands.LaunchBackup)
        { }

        #region policy properties

        /// <summary>
        /// Gets or sets value indicating whether to disable
        /// network in launched virtual machine.
        /// </summary>
        [RaisedProperty]
        public bool DisableNetwork
        {
            // The flag is the presence of the rule itself: true when a
            // VirtualMachineNetworkDisable rule exists, false when it does not, and assigning
            // false passes false to SetRuleExistence.
            get { lock (SyncRoot) return GetRuleExistence(JalderiaPolicyRuleType.VirtualMachineNetworkDisable); }
            set
            {
                lock (SyncRoot) { SetRuleExistence(JalderiaPolicyRuleType.VirtualMachineNetworkDisable, value); IsDirty = true; }
                NotifyPropertyChanged("DisableNetwork");
            }
        }

        /// <summary>
        /// Gets or sets virtual machine name.
        /// </summary>
        [RaisedProperty]
        public String VirtualMachineName
        {
            // The boolean returned by GetSingleRuleValue is not checked, so the getter returns
            // whatever the out parameter holds, whether or not the rule is present.
            get { lock (SyncRoot) { String value; GetSingleRuleValue(JalderiaPolicyRuleType.VirtualMachineName, out value); return value; } }
            set
            {
                lock (SyncRoot) { SetSingleRuleValue(JalderiaPolicyRuleType.VirtualMachineName, value); IsDirty = true; }
                NotifyPropertyChanged("VirtualMachineName");
            }
        }

        /// <summary>
        /// Gets or sets a VirtualMachineNameSuffix
        /// </summary>
        [RaisedProperty]
        public String VirtualMachineNameSuffix
        {
            get { lock (SyncRoot) { String value; GetSingleRuleValue(JalderiaPolicyRuleType.VirtualMachineNameSuffix, out value); return value; } }
            set
            {
                lock (SyncRoot) { SetSingleRuleValue(JalderiaPolicyRuleType.VirtualMachineNameSuffix, value); IsDirty = true; }
                NotifyPropertyChanged("VirtualMachineNameSuffix");
            }
        }

        /// <summary>
        /// Gets or sets virtual machine location.
        /// </summary>
        [RaisedProperty]
        public EsxVmLocation EsxVmLocation
        {
            // A missing rule yields null rather than an empty location. A present rule is wrapped
            // in a new EsxVmLocation on each read, so two reads return two distinct objects.
            get { lock (SyncRoot) { JalderiaEsxVmLocation value; return GetSingleRuleValue(JalderiaPolicyRuleType.EsxVmLocation, out value) ? new EsxVmLocation(value) : null; } }
            set
            {
                lock (SyncRoot) 
                {
                    // Null is stored as the rule value unchanged. Otherwise the SDK object is
                    // converted field by field, for example DiskPaths to diskDatastorePaths and
                    // ConfigPath to vmConfigFilesDatastorePath.
                    if(value == null)
                    {
                        SetSingleRuleValue(JalderiaPolicyRuleType.EsxVmLocation, value);
                    }
                    else
                    {
                        SetSingleRuleValue(
                            JalderiaPolicyRuleType.EsxVmLocation,
                            new JalderiaEsxVmLocation
                            {
                                diskDatastorePaths = value.DiskPaths,
                                hostPath = value.HostPath,
                                resourcePoolPath = value.ResourcePoolPath,
                                targetServer = value.TargetServer,
                                vmConfigFilesDatastorePath = value.ConfigPath,
                                vmFolderPath = value.VmFolderPath
                            });
                    }
                    // Reached on both branches, so clearing the location also marks the policy
                    // dirty.
                    IsDirty = true; 
                }
                NotifyPropertyChanged("EsxVmLocation");
            }
        }

        #endregion
    }
}
