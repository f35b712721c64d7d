/*
 * Keeps the physical-recovery settings of a policy as rules in the rule store inherited from
 * RecoveryPolicy, and exposes each setting as a typed property. Yes/no settings map to whether a
 * rule exists, single settings map to one rule value, and selections map to a list of raw rule
 * values that are wrapped on the way out and unwrapped on the way in. Every accessor reads or
 * writes the rules under rulesLock. Most setters then mark the policy dirty and raise a change
 * notification after the lock is released. The constructor builds one recovery helper per
 * workload, each bound to this policy. HasForbiddenRules refuses registration while a
 * temporary-storage rule is present.
 */
using System.Collections.Generic;
using System.Linq;
using Jalderia.Base;
using Jalderia.Common;
using Jalderia.Sdk.Messaging;
using Jalderia.Sdk.Storages;

namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// A policy whose settings live only in inherited rules, except for the temporary storage
    /// object cached in a field. The typed wrappers returned by getters are new objects built from
    /// rule data, so a change made to a returned wrapper reaches the policy only when it is
    /// assigned back through the setter.
    /// </summary>
    public sealed class PhysicalRecoveryPolicy : RecoveryPolicy
    {

        /// <summary>
        /// Caches the whole Storage object, because the rule keeps only its TempStorageId.
        /// TemporaryStorage reads this field and not the rule. A policy built from existing
        /// PolicyInfo therefore starts with null here, even if its rules hold a storage id.
        /// </summary>
        private Storage temporaryStorage;

        /// <summary>
        /// Runs once for the type before its first use, handing the type to
        /// InfrastructureObservableObject.AddRaisedProperties; the properties below that carry
        /// RaisedProperty are the ones this type exposes for that mechanism.
        /// </summary>
        static PhysicalRecoveryPolicy()
        {
            InfrastructureObservableObject.AddRaisedProperties(typeof(PhysicalRecoveryPolicy));
        }

        /// <summary>
        ///     Construct instance and creates recovery helpers for each supported workload.
        /// </summary>
        /// <param name="infrastructure">JALDERIA infrastructure instance.</param>
        public PhysicalRecoveryPolicy(Infrastructure infrastructure)
            : base(infrastructure)
        {
            // Sets the component flag before the helpers below are built. Each helper is given
            // this instance, so the flag is already in place whenever a helper reads the policy.
            ComponentId = JalderiaComponentFlag.JalderiaComponentFlag_PhysicalRecovery;

            // The helpers are assigned only here, through private setters, so they stay the same
            // objects for the life of the policy.
            FileRecovery = new FileRecovery(this);
            ExchangeRecovery = new ExchangeRecovery(this);
            HyperVRecovery = new HyperVRecovery(this);
            VolumeRecovery = new VolumeRecovery(this);
            SqlRecovery = new SqlRecovery(this);
            SharePointRecovery = new SharePointRecovery(this);
        }

        /// <summary>
        /// Chains to the public constructor first, so the component flag and all the helpers exist,
        /// and only then attaches existing policy info.
        /// </summary>
        internal PhysicalRecoveryPolicy(Infrastructure infrastructure, JalderiaPolicyInfo info)
            : this(infrastructure)
        {
            PolicyInfo = info;
        }

        public ExchangeRecovery ExchangeRecovery { get; private set; }

        public FileRecovery FileRecovery { get; private set; }

        public HyperVRecovery HyperVRecovery { get; private set; }

        public VolumeRecovery VolumeRecovery { get; private set; }
        
        public SqlRecovery SqlRecovery { get; private set; }

        public SharePointRecovery SharePointRecovery { get; private set; }

        /// <summary>
        /// Setting a value also turns on UseNewRecovery. That call takes rulesLock again while it
        /// is still held here, which the reentrant Monitor lock allows, and it raises its own
        /// UseNewRecovery notification inside this lock, before the TemporaryStorage notification.
        /// </summary>
        [RaisedProperty]
        internal Storage TemporaryStorage
        {
            get
            {
                // Returns the cached object under the same lock the setter uses, so a reader never
                // sees the field between the field write and the rule write.
                lock(rulesLock)
                    return temporaryStorage;
            }
            set
            {
                lock (rulesLock)
                {
                    temporaryStorage = value;
                    UseNewRecovery = true;
                    // A null storage writes a null value typed as object, to clear the rule. A
                    // non-null storage stores only its TempStorageId, so the rule and the cached
                    // field always change together under the lock.
                    if (value == null)
                        SetSingleRuleValue<object>(JalderiaPolicyRuleType.JalderiaPolicyRuleType_TemporaryStorage, null);
                    else
                        SetSingleRuleValue(JalderiaPolicyRuleType.JalderiaPolicyRuleType_TemporaryStorage, value.TempStorageId);
                    IsDirty = true;
                }
                NotifyPropertyChanged("TemporaryStorage");
            }
        }

        /// <summary>
        /// A yes/no setting: true means the AllowChangeLayout rule exists. Setting it adds or
        /// removes the rule through SetRuleExistence.
        /// </summary>
        [RaisedProperty]
        internal bool AllowChangeLayout
        {
            get
            {
                lock (rulesLock)
                    return GetRuleExistence(JalderiaPolicyRuleType.JalderiaPolicyRuleType_AllowChangeLayout);
            }
            set
            {
                lock (rulesLock)
                    SetRuleExistence(JalderiaPolicyRuleType.JalderiaPolicyRuleType_AllowChangeLayout, value);
                NotifyPropertyChanged("AllowChangeLayout");
            }
        }

        /// <summary>
        /// Returns null when the dial-tone rule is absent; otherwise it returns a new wrapper
        /// around the rule value on each read.
        /// </summary>
        [RaisedProperty]
        internal Exchange2K7DialToneParams Exchange2K7DialToneParams
        {
            get
            {
                lock (rulesLock)
                {
                    JalderiaExchange2K7DialtoneRule jalderiaRule;
                    return GetSingleRuleValue(JalderiaPolicyRuleType.JalderiaPolicyRuleType_Exchange2K7DialtoneRule, out jalderiaRule)
                               ? new Exchange2K7DialToneParams(jalderiaRule)
                               : null;
                }
            }
            set
            {
                lock (rulesLock)
                {
                    // Null is passed straight through to SetSingleRuleValue. Otherwise the
                    // wrapper's inner rule structure is stored.
                    if (value == null)
                        SetSingleRuleValue(JalderiaPolicyRuleType.JalderiaPolicyRuleType_Exchange2K7DialtoneRule, value);
                    else
                        SetSingleRuleValue(JalderiaPolicyRuleType.JalderiaPolicyRuleType_Exchange2K7DialtoneRule, value.JalderiaExchange2K7DialtoneRule);
                    IsDirty = true;
                }
                // Raised after the lock is released, so change handlers that read other properties
                // do not run while rulesLock is held.
                NotifyPropertyChanged("Exchange2K7DialToneParams");
            }
        }

        [RaisedProperty]
        internal ExchangeMailboxRecoveryParams ExchangeMailboxRecoveryParams
        {
            get
            {
                lock (rulesLock)
                {
                    JalderiaExchangeRestoreMailboxesRule jalderiaRule;
                    // The lookup result is ignored here. A wrapper is built even when the rule is
                    // absent, from whatever value GetSingleRuleValue left in the out variable.
                    // Callers therefore get an object rather than null, unlike the neighbouring
                    // getters.
                    GetSingleRuleValue(JalderiaPolicyRuleType.JalderiaPolicyRuleType_Exchange_RestoreMailboxes, out jalderiaRule);
                    return new ExchangeMailboxRecoveryParams(jalderiaRule);
                }
            }
            set
            {
                lock (rulesLock)
                {
                    if (value == null)
                        SetSingleRuleValue(JalderiaPolicyRuleType.JalderiaPolicyRuleType_Exchange_RestoreMailboxes, value);
                    else
                        SetSingleRuleValue(JalderiaPolicyRuleType.JalderiaPolicyRuleType_Exchange_RestoreMailboxes, value.JalderiaExchangeRestoreMailboxesRule);
                    IsDirty = true;
                }
                NotifyPropertyChanged("ExchangeMailboxRecoveryParams");
            }
        }

        [RaisedProperty]
        internal ExchangeRecoveryDestination ExchangeRecoveryDestination
        {
            get
            {
                lock (rulesLock)
                {
                    JalderiaExchangeRestoreToNewLocationRule rule;

                    // Null means no restore-to-new-location rule is set. Otherwise a new
                    // destination wrapper is built from the stored rule.
                    return GetSingleRuleValue(JalderiaPolicyRuleType.JalderiaPolicyRuleType_Exchange_RestoreToNewLocation, out rule)
                               ? new ExchangeRecoveryDestination(rule)
                               : null;
                }
            }
            set
            {
                lock (rulesLock)
                {
                    if (value == null)
                        SetSingleRuleValue(JalderiaPolicyRuleType.JalderiaPolicyRuleType_Exchange_RestoreToNewLocation, value);
                    else
                        SetSingleRuleValue(JalderiaPolicyRuleType.JalderiaPolicyRuleType_Exchange_RestoreToNewLocation,
                                           value.JalderiaExchangeRestoreToNewLocationRule);
                    IsDirty = true;
                }
                NotifyPropertyChanged("ExchangeRecoveryDestination");
            }
        }

        [RaisedProperty]
        internal IEnumerable<MetaItemSelection<ExchangeMetaItemFields>> ExchangeSelection
        {
            get
            {
                // Returns null when no selection rule exists. Otherwise the Select is deferred, so
                // the typed wrappers are built when the caller enumerates, after rulesLock has
                // been released. Enumerating twice builds new wrappers each time.
                lock (rulesLock)
                    return GetRuleExistence(JalderiaPolicyRuleType.JalderiaPolicyRuleType_MetaInfoSelection) ?
                    GetMultipleRuleRawValues<MetaItemSelection>(JalderiaPolicyRuleType.JalderiaPolicyRuleType_MetaInfoSelection)
                        .Select(rule => new MetaItemSelection<ExchangeMetaItemFields>(rule)) : null;
            }
            set
            {
                lock (rulesLock)
                {
                    // The third argument is true when clearing with null and false when writing
                    // values. FileSelection and VolumeSelection pass true in both cases.
                    if (value == null)
                        SetMultipleRuleRawValues<MetaItemSelection<ExchangeMetaItemFields>>(JalderiaPolicyRuleType.JalderiaPolicyRuleType_MetaInfoSelection, value, true);
                    else
                        SetMultipleRuleRawValues(JalderiaPolicyRuleType.JalderiaPolicyRuleType_MetaInfoSelection,
                        value.Select(r => r.JalderiaMetaItemSelection), false);

                    IsDirty = true;
                }
                NotifyPropertyChanged("ExchangeSelection");
            }
        }

        [RaisedProperty]
        internal ExchangeRsgParams ExchangeToRsgParams
        {
            get
            {
                lock (rulesLock)
                {
                    JalderiaExchange2K7CreateRecoveryStorageGroupRule jalderiaRule;
                    // Null when no recovery-storage-group rule is present; otherwise a new
                    // ExchangeRsgParams wraps the rule.
                    return GetSingleRuleValue(JalderiaPolicyRuleType.JalderiaPolicyRuleType_Exchange2K7_CreateRecoveryStorageGroup, out jalderiaRule)
                               ? new ExchangeRsgParams(jalderiaRule)
                               : null;
                }
            }
            set
            {
                lock(rulesLock)
                {
                    if (value == null)
                        SetSingleRuleValue(JalderiaPolicyRuleType.JalderiaPolicyRuleType_Exchange2K7_CreateRecoveryStorageGroup, value);
                    else
                        SetSingleRuleValue(JalderiaPolicyRuleType.JalderiaPolicyRuleType_Exchange2K7_CreateRecoveryStorageGroup, value.JalderiaExchangeRsgParams);
                    IsDirty = true;
                }
                NotifyPropertyChanged("ExchangeToRsgParams");
            }
        }

        /// <summary>
        /// A yes/no setting stored as whether the UseExistingLogs rule exists.
        /// </summary>
        [RaisedProperty]
        internal bool ExchangeUseExistingLogs
        {
            get
            {
                lock (rulesLock)
                    return GetRuleExistence(JalderiaPolicyRuleType.JalderiaPolicyRuleType_Exchange_UseExistingLogs);
            }
            set
            {
                lock (rulesLock)
                {
                    SetRuleExistence(JalderiaPolicyRuleType.JalderiaPolicyRuleType_Exchange_UseExistingLogs, value);
                    IsDirty = true;
                }
                NotifyPropertyChanged("ExchangeUseExistingLogs");
            }
        }

        [RaisedProperty]
        internal string[] FileDestination
        {
            get
            {
                // Declared outside the lock so the value can be returned after the lock is
                // released. The lookup result is ignored, so the value is whatever
                // GetSingleRuleValue writes to the out array.
                string[] destinations;
                lock (rulesLock)
                    GetSingleRuleValue(JalderiaPolicyRuleType.JalderiaPolicyRuleType_FSRestoreDestinationType, out destinations);
                return destinations;
            }
            set
            {
                lock (rulesLock)
                {
                    // The array is passed straight through, null included, without any null
                    // branch.
                    SetSingleRuleValue(JalderiaPolicyRuleType.JalderiaPolicyRuleType_FSRestoreDestinationType, value);
                    IsDirty = true;
                }
                NotifyPropertyChanged("FileDestination");
            }
        }

        [RaisedProperty]
        internal IEnumerable<MetaItemSelection<FileMetaItemFields>> FileSelection
        {
            get
            {
                // Same pattern as ExchangeSelection over the file-system selection rule: null when
                // absent, otherwise deferred wrapping into file selections.
                lock (rulesLock)
                    return GetRuleExistence(JalderiaPolicyRuleType.JalderiaPolicyRuleType_FSSelection) ?
                    GetMultipleRuleRawValues<MetaItemSelection>(JalderiaPolicyRuleType.JalderiaPolicyRuleType_FSSelection)
                        .Select(rule => new MetaItemSelection<FileMetaItemFields>(rule)) : null;
            }
            set
            {
                lock (rulesLock)
                {
                    // Null is mapped to a null sequence rather than being projected, because
                    // calling Select on null would throw.
                    SetMultipleRuleRawValues(JalderiaPolicyRuleType.JalderiaPolicyRuleType_FSSelection, value == null ? null : value.Select(r => r.JalderiaMetaItemSelection), true);

                    IsDirty = true;
                }

                NotifyPropertyChanged("FileSelection");
            }
        }

        [RaisedProperty]
        internal HyperVRecoveryDestination HyperVRecoveryDestination
        {
            get
            {
                lock (rulesLock)
                {
                    JalderiaHyperVRestoreToNewLocationRule rule;

                    // Null when no Hyper-V restore-to-new-location rule exists. Otherwise a new
                    // destination wrapper is built from the rule.
                    return GetSingleRuleValue(JalderiaPolicyRuleType.JalderiaPolicyRuleType_HyperV_RestoreToNewLocation, out rule)
                               ? new HyperVRecoveryDestination(rule)
                               : null;
                }
            }
            set
            {
                lock (rulesLock)
                {
                    if (value == null)
                        SetSingleRuleValue(JalderiaPolicyRuleType.JalderiaPolicyRuleType_HyperV_RestoreToNewLocation,
                                           value);
                    else
                        SetSingleRuleValue(JalderiaPolicyRuleType.JalderiaPolicyRuleType_HyperV_RestoreToNewLocation,
                                           value.JalderiaHyperVRestoreToNewLocationRule);

                    IsDirty = true;
                }

                NotifyPropertyChanged("HyperVRecoveryDestination");
            }
        }

        [RaisedProperty]
        internal string VirtualMachineName
        {
            get
            {
                lock (rulesLock)
                {
                    string virtualMachineName;
                    // The lookup result is ignored, so the name is whatever GetSingleRuleValue
                    // leaves in the out variable when the rule is absent.
                    GetSingleRuleValue(JalderiaPolicyRuleType.JalderiaPolicyRuleType_HyperV_VirtualMachineName, out virtualMachineName);

                    return virtualMachineName;
                }
            }

            set
            {
                lock (rulesLock)
                {
                    SetSingleRuleValue(JalderiaPolicyRuleType.JalderiaPolicyRuleType_HyperV_VirtualMachineName, value);
                    IsDirty = true;
                }

                NotifyPropertyChanged("VirtualMachineName");
            }
        }

        /// <summary>
        /// True when the automatic power-on rule exists for the restored machine.
        /// </summary>
        [RaisedProperty]
        internal bool VmAutoPowerOn
        {
            get
            {
                lock (rulesLock)
                    return GetRuleExistence(JalderiaPolicyRuleType.JalderiaPolicyRuleType_HyperV_Automatic_PowerOn);
            }
            set
            {
                lock (rulesLock)
                {
                    SetRuleExistence(JalderiaPolicyRuleType.JalderiaPolicyRuleType_HyperV_Automatic_PowerOn, value);
                    IsDirty = true;
                }

                NotifyPropertyChanged("VmAutoPowerOn");
            }
        }

        /// <summary>
        /// True when the restore-as-checkpoint rule exists.
        /// </summary>
        [RaisedProperty]
        internal bool VmRestoreAsCheckpoint
        {
            get
            {
                lock (rulesLock)
                    return GetRuleExistence(JalderiaPolicyRuleType.JalderiaPolicyRuleType_HyperV_RestoreAsCheckpoint);
            }
            set
            {
                lock (rulesLock)
                {
                    SetRuleExistence(JalderiaPolicyRuleType.JalderiaPolicyRuleType_HyperV_RestoreAsCheckpoint, value);
                    IsDirty = true;
                }

                NotifyPropertyChanged("VmRestoreAsCheckpoint");
            }
        }
        
        /// <summary>
        /// Has no RaisedProperty attribute. Its setter marks the policy dirty but raises no change
        /// notification, so observers of this policy are not told when it changes.
        /// </summary>
        internal bool VmRegisterClusterRole
        {
            get
            {
                lock (rulesLock)
                    return GetRuleExistence(JalderiaPolicyRuleType.JalderiaPolicyRuleType_HyperV_RegisterInCluster);
            }
            set
            {
                lock (rulesLock)
                {
                    SetRuleExistence(JalderiaPolicyRuleType.JalderiaPolicyRuleType_HyperV_RegisterInCluster, value);
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The three resizing and file-replacement flags below share the existence pattern: true
        /// adds the rule, false removes it.
        /// </summary>
        [RaisedProperty]
        internal bool PreserveSpaceUnallocated
        {
            get
            {
                lock (rulesLock)
                    return GetRuleExistence(JalderiaPolicyRuleType.JalderiaPolicyRuleType_ResizingPreserveSpaceUnallocated);
            }
            set
            {
                lock (rulesLock)
                {
                    SetRuleExistence(JalderiaPolicyRuleType.JalderiaPolicyRuleType_ResizingPreserveSpaceUnallocated, value);
                    IsDirty = true;
                }
                NotifyPropertyChanged("PreserveSpaceUnallocated");
            }
        }

        [RaisedProperty]
        internal bool ProportionalResizeProhibited
        {
            get
            {
                lock (rulesLock)
                    return GetRuleExistence(JalderiaPolicyRuleType.JalderiaPolicyRuleType_ResizingDisable);
            }
            set
            {
                lock (rulesLock)
                {
                    SetRuleExistence(JalderiaPolicyRuleType.JalderiaPolicyRuleType_ResizingDisable, value);
                    IsDirty = true;
                }
                NotifyPropertyChanged("ProportionalResizeProhibited");
            }
        }

        [RaisedProperty]
        internal bool ReplaceFilesOnRestart
        {
            get
            {
                lock (rulesLock)
                    return GetRuleExistence(JalderiaPolicyRuleType.JalderiaPolicyRuleType_ReplaceFilesOnRestart);
            }
            set
            {
                lock (rulesLock)
                {
                    SetRuleExistence(JalderiaPolicyRuleType.JalderiaPolicyRuleType_ReplaceFilesOnRestart, value);
                    IsDirty = true;
                }
                NotifyPropertyChanged("ReplaceFilesOnRestart");
            }
        }

        /// <summary>
        /// Also switched on by the TemporaryStorage setter. Setting it to false later removes only
        /// this rule and leaves the temporary storage rule and field as they are.
        /// </summary>
        [RaisedProperty]
        internal bool UseNewRecovery
        {
            get
            {
                lock (rulesLock)
                    return GetRuleExistence(JalderiaPolicyRuleType.JalderiaPolicyRuleType_UseNewDisasterRecovery);
            }
            set
            {
                lock (rulesLock)
                {
                    SetRuleExistence(JalderiaPolicyRuleType.JalderiaPolicyRuleType_UseNewDisasterRecovery, value);
                    IsDirty = true;
                }
                NotifyPropertyChanged("UseNewRecovery");
            }
        }

        [RaisedProperty]
        internal IEnumerable<MetaItemSelection<VolumeMetaItemFields>> VolumeSelection
        {
            get
            {
                // Same pattern as the other selections, over the volume selection rule: null when
                // absent, otherwise a deferred projection into volume selections.
                lock (rulesLock)
                    return GetRuleExistence(JalderiaPolicyRuleType.JalderiaPolicyRuleType_VolumeSelection) ?
                    GetMultipleRuleRawValues<MetaItemSelection>(JalderiaPolicyRuleType.JalderiaPolicyRuleType_VolumeSelection)
                        .Select(rule => new MetaItemSelection<VolumeMetaItemFields>(rule)) : null;
            }
            set
            {
                lock (rulesLock)
                {
                    // Clears with a null sequence when given null; otherwise unwraps each
                    // selection to its inner rule value before storing.
                    SetMultipleRuleRawValues(JalderiaPolicyRuleType.JalderiaPolicyRuleType_VolumeSelection, value == null ? null : value.Select(r => r.JalderiaMetaItemSelection), true);
                    IsDirty = true;
                }
                NotifyPropertyChanged("VolumeSelection");
            }
        }

        [RaisedProperty]
        internal SqlServerRestoreRule SqlRecoveryParameters
        {
            get
            {
                lock (rulesLock)
                {
                    JalderiaSqlServerRestoreRule rule;

                    // Copies six fields out of the stored rule into a new SqlServerRestoreRule,
                    // mapping With_Move to WithMove. The result is a detached copy, and null is
                    // returned when no SQL restore rule is set.
                    return GetSingleRuleValue(JalderiaPolicyRuleType.JalderiaPolicyRuleType_SqlServerRestore, out rule) ?
                           new SqlServerRestoreRule
                           {
                               DbName = rule.DbName,
                               NewDbName = rule.NewDbName,
                               NewLocation = rule.NewLocation,
                               NewSqlServerName = rule.NewSqlServerName,
                               SqlServerInstanceName = rule.SqlServerInstanceName,
                               WithMove = rule.With_Move
                           } : null;
                }
            }
            set
            {
                lock (rulesLock)
                {
                    // Builds a fresh rule structure from the value, mapping WithMove back to
                    // With_Move. The caller's object is not kept, so later edits to it do not
                    // reach the policy.
                    if (value == null)
                        SetSingleRuleValue(JalderiaPolicyRuleType.JalderiaPolicyRuleType_SqlServerRestore, value);
                    else
                        SetSingleRuleValue(JalderiaPolicyRuleType.JalderiaPolicyRuleType_SqlServerRestore, new JalderiaSqlServerRestoreRule
                                               {
                                                   DbName = value.DbName,
                                                   NewDbName = value.NewDbName,
                                                   NewLocation = value.NewLocation,
                                                   NewSqlServerName = value.NewSqlServerName,
                                                   SqlServerInstanceName = value.SqlServerInstanceName,
                                                   With_Move = value.WithMove
                                               });
                    IsDirty = true;
                }

                NotifyPropertyChanged("SqlRecoveryParameters");
            }
        }
        
        [RaisedProperty]
        internal SharePointRestoreRule SharePointRecoveryParameters
        {
            get
            {
                lock (rulesLock)
                {
                    JalderiaSharePointRestoreRule rule;

                    // Copies Components, IsMultiServerRestore and NewLocation into a new
                    // SharePointRestoreRule, or returns null when no SharePoint restore rule
                    // exists.
                    return GetSingleRuleValue(JalderiaPolicyRuleType.JalderiaPolicyRuleType_SharePointRestore, out rule) ?
                           new SharePointRestoreRule
                           {
                               Components =rule.Components,
                               IsMultiServerRestore = rule.IsMultiServerRestore,
                               NewLocation = rule.NewLocation,
                           } : null;
                }
            }
            set
            {
                lock (rulesLock)
                {
                    // The three fields are copied into a new rule structure. Components is
                    // assigned by reference, so whether it is shared depends on its type.
                    if (value == null)
                        SetSingleRuleValue(JalderiaPolicyRuleType.JalderiaPolicyRuleType_SharePointRestore, value);
                    else
                        SetSingleRuleValue(JalderiaPolicyRuleType.JalderiaPolicyRuleType_SharePointRestore, new JalderiaSharePointRestoreRule
                                               {
                                                   IsMultiServerRestore = value.IsMultiServerRestore,
                                                   NewLocation = value.NewLocation,
                                                   Components = value.Components
                                               });
                    IsDirty = true;
                }

                NotifyPropertyChanged("SharePointRecoveryParameters");
            }
        }

        /// <summary>
        /// Reports whether the policy may not be registered. It checks rule existence without
        /// taking rulesLock.
        /// </summary>
        protected override bool HasForbiddenRules(out string errorMessage)
        {
            // errorMessage is always assigned, and is empty when no forbidden rule is found.
            errorMessage = string.Empty;

            // For example, after TemporaryStorage is set to any non-null storage, the rule holds
            // its TempStorageId. This check is then true, and the message names the policy by Id.
            // Setting TemporaryStorage back to null writes a null value; whether that removes the
            // rule is up to SetSingleRuleValue.
            if (GetRuleExistence(JalderiaPolicyRuleType.JalderiaPolicyRuleType_TemporaryStorage))
            {                
                errorMessage = string.Format("Policy {0} have forbidden rule TemporaryStorage and cannot be registered in infrastructure.", Id);
                return true;
            }

            return false;
        }
    }
}
