/*
 * Exposes the backup settings of a physical machine as typed properties, keeping every setting as
 * a rule in the rule store inherited from BackupPolicy. Scalar settings go through
 * GetSingleRuleValue and SetSingleRuleValue, and lists go through GetMultipleRuleRawValues and
 * SetMultipleRuleRawValues, with each accessor converting between SDK wrapper types and raw
 * Jalderia values. On/off settings are the presence or absence of a rule, via GetRuleExistence and
 * SetRuleExistence. Most accessors take the shared sync lock, set IsDirty while holding it, and
 * call NotifyPropertyChanged after releasing it. File groups are added to and removed from the
 * Rules collection directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalderia.Base;
using Jalderia.Base.Storage;
using Jalderia.Common;
using Jalderia.Sdk.Messaging;
using Jalderia.Sdk.Storages;
using StorageMediumType = Jalderia.Common.JalderiaStorageMediumType;

namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// Sealed subclass whose settings live in the inherited rules rather than in fields, so each
    /// property below reads or rewrites rules of one JalderiaPolicyRuleType.
    /// </summary>
    public sealed class PhysicalBackupPolicy : BackupPolicy
    {
        /// <summary>
        /// A static constructor runs once, before the first instance is created or any static
        /// member is used. This registration therefore happens before any PhysicalBackupPolicy
        /// exists.
        /// </summary>
        static PhysicalBackupPolicy()
        {
            InfrastructureObservableObject.AddRaisedProperties(typeof(PhysicalBackupPolicy));
        }

        /// <summary>
        /// Builds an empty policy for a workstation component and gives each protection object a
        /// reference back to this policy.
        /// </summary>
        public PhysicalBackupPolicy(Infrastructure infrastructure)
            : base(infrastructure)
        {
            // Marks the policy as applying to the workstation component.
            ComponentId = JalderiaComponentFlag.Workstation;
            // Each protection object receives this policy, so it works against the same rule store
            // that the properties below use.
            ExchangeProtection = new ExchangeProtection(this);
            SqlProtection = new SqlProtection(this);
            SharePointProtection = new SharePointProtection(this);
            FileProtection = new FileProtection(this);
            HyperVProtection = new HyperVProtection(this);
            SystemStateProtection = new SystemStateProtection(this);
            VolumeProtection = new VolumeProtection(this);
            LinuxProtection = new LinuxProtection(this);
        }

        /// <summary>
        /// Chains to the public constructor first, so the protection objects exist before the
        /// existing PolicyInfo is attached.
        /// </summary>
        internal PhysicalBackupPolicy(Infrastructure infrastructure, JalderiaPolicyInfo info)
            : this(infrastructure)
        {
            PolicyInfo = info;
        }

        #region Properties

        /// <summary>
        /// These are assigned only in the constructor because the setters are private, so each
        /// property keeps one instance for the life of the policy.
        /// </summary>
        public ExchangeProtection ExchangeProtection { get; private set; }
        public SqlProtection SqlProtection { get; private set; }
        public SharePointProtection SharePointProtection { get; private set; }
        public FileProtection FileProtection { get; private set; }
        public HyperVProtection HyperVProtection { get; private set; }
        public SystemStateProtection SystemStateProtection { get; private set; }
        public VolumeProtection VolumeProtection { get; private set; }
        public LinuxProtection LinuxProtection { get; private set; }

        /// <summary>
        /// Stored as a single rule that holds an array of computer ids. The getter turns the ids
        /// into Computer objects from Infrastructure.Computers, and the setter stores only the ids.
        /// </summary>
        [RaisedProperty]
        public IEnumerable<Computer> AdvancedVssRequesterLog
        {
            get
            {
                lock (sync)
                {
                    Guid[] s;
                    // A missing rule gives an empty sequence, not null, unlike the selection
                    // properties below.
                    if (!GetSingleRuleValue(JalderiaPolicyRuleType.AdvancedVssRequesterLog, out s))
                        return Enumerable.Empty<Computer>();
                    // Ids with no matching computer are dropped. For example, stored ids {A, B}
                    // with only A in Infrastructure.Computers yields one Computer. The Select is
                    // deferred, so the lookup runs each time the caller enumerates the result.
                    return s.Select(id => Infrastructure.Computers.FirstOrDefault(c => c.Id == id))
                            .Where(c => c != null);
                }
            }
            set
            {
                lock (sync)
                {
                    // value is projected with Select directly, so it must be non-null.
                    SetSingleRuleValue(JalderiaPolicyRuleType.AdvancedVssRequesterLog, value.Select(c => c.Id));
                    IsDirty = true;
                }
                // The notification is raised after the lock is released, so handlers that read the
                // property back do not run while sync is held.
                NotifyPropertyChanged("AdvancedVssRequesterLog");
            }
        }

        /// <summary>
        /// Rebuilds a Storage object from the stored JalderiaStorageInfo. The medium type decides
        /// which concrete class is created, and the stored computerId is resolved against the
        /// infrastructure.
        /// </summary>
        [RaisedProperty]
        internal Storage TemporaryStorage
        {
            get
            {
                lock (sync)
                {
                    JalderiaStorageInfo storageInfo;
                    if (GetSingleRuleValue(JalderiaPolicyRuleType.TemporaryStorage, out storageInfo))
                    {
                        // The storage is tied to a computer, so a stored computerId that no longer
                        // matches any computer in the infrastructure raises an
                        // ApplicationException instead of returning a storage without its
                        // computer.
                        Computer c = Infrastructure.Computers.FirstOrDefault(d => d.Id == storageInfo.computerId);
                        if (c == null)
                            throw new ApplicationException("Backup Server computer cannot be found in infrastructure");

                        // Disk and Network build the matching storage class from the address.
                        // Generic is built from the whole info object.
                        if (storageInfo.mediumType == JalderiaStorageMediumType.Disk)
                            return new DiskStorage(c, storageInfo.address, JalderiaStorageMediumType.Disk, true, null, storageInfo);
                        if (storageInfo.mediumType == JalderiaStorageMediumType.Network)
                            return new NetworkStorage(c, storageInfo.address, JalderiaStorageMediumType.Network, true, null, storageInfo);
                        if (storageInfo.mediumType == JalderiaStorageMediumType.Generic)
                            return new GenericStorage(c, storageInfo, true);

                        // A stored medium type other than Disk, Network or Generic raises
                        // NotSupportedException.
                        throw new NotSupportedException("Not supported storage's medium type");
                    }
                    // No TemporaryStorage rule means there is no temporary storage, and null is
                    // returned.
                    return null;
                }
            }
            set
            {
                // Only Disk, Network and Generic storages are accepted, which matches the types
                // the getter can rebuild. The value's StorageInfo is stored, not the Storage
                // object itself.
                if (value != null)
                {
                    if (value.MediumType == StorageMediumType.Disk || value.MediumType == StorageMediumType.Network || value.MediumType == StorageMediumType.Generic)
                        SetSingleRuleValue(JalderiaPolicyRuleType.TemporaryStorage, value.StorageInfo);
                    else
                        throw new InvalidDataException("Cannot create temporary storage with MediumType differ then Disk or Network");
                }
                else
                {
                    // A null value is passed through to SetSingleRuleValue as the rule value.
                    SetSingleRuleValue(JalderiaPolicyRuleType.TemporaryStorage, value);
                }
                NotifyPropertyChanged("TemporaryStorage");
            }
        }

        /// <summary>
        /// Reads the raw MetaItemSelection values of the BackupVolumes rules and wraps each one
        /// typed by VolumeMetaItemFields. The setter unwraps them again through
        /// JalderiaMetaItemSelection.
        /// </summary>
        [RaisedProperty]
        internal IEnumerable<MetaItemSelection<VolumeMetaItemFields>> VolumeSelection
        {
            get
            {
                lock (sync)
                {
                    var rules = GetMultipleRuleRawValues<MetaItemSelection>(JalderiaPolicyRuleType.BackupVolumes);
                    // No rules gives null, not an empty sequence, so callers must check for null
                    // before enumerating.
                    return rules == null
                               ? null
                               : rules.Select(s => new MetaItemSelection<VolumeMetaItemFields>(s));
                }
            }
            set
            {
                lock (sync)
                {
                    // A null value is passed through unchanged. A non-null value is reduced to its
                    // raw JalderiaMetaItemSelection items.
                    if (value == null)
                        SetMultipleRuleRawValues(JalderiaPolicyRuleType.BackupVolumes, value);
                    else
                        SetMultipleRuleRawValues(JalderiaPolicyRuleType.BackupVolumes,
                                                 value.Select(v => v.JalderiaMetaItemSelection));
                    IsDirty = true;
                }
                NotifyPropertyChanged("VolumeSelection");
            }
        }

        /// <summary>
        /// Uses the same BackupVolumes rule type as VolumeSelection and only wraps it with
        /// LinuxMetaItemFields. Writing either property replaces what the other one returns.
        /// </summary>
        [RaisedProperty]
        internal IEnumerable<MetaItemSelection<LinuxMetaItemFields>> LinuxSelection
        {
            get
            {
                var rules = GetMultipleRuleRawValues<MetaItemSelection>(JalderiaPolicyRuleType.BackupVolumes);
                return rules == null
                           ? null
                           : rules.Select(metaItem => new MetaItemSelection<LinuxMetaItemFields>(metaItem));
            }
            set
            {
                lock (sync)
                {
                    // A null value is passed through as null. Otherwise each typed selection is
                    // unwrapped to its raw form.
                    SetMultipleRuleRawValues(JalderiaPolicyRuleType.BackupVolumes, value == null ? null : value.Select(selection => selection.JalderiaMetaItemSelection));
                    IsDirty = true;
                }
                NotifyPropertyChanged("LinuxSelection");
            }
        }

        /// <summary>
        /// Backed by the BackupFiles rules, wrapped with FileMetaItemFields.
        /// </summary>
        [RaisedProperty]
        internal IEnumerable<MetaItemSelection<FileMetaItemFields>> FileSelection
        {
            get
            {
                lock (sync)
                {
                    var rules = GetMultipleRuleRawValues<MetaItemSelection>(JalderiaPolicyRuleType.BackupFiles);
                    return rules == null
                               ? null
                               : rules.Select(s => new MetaItemSelection<FileMetaItemFields>(s));
                }
            }
            set
            {
                lock (sync)
                {
                    // For non-null input, throwIfMoreThenOneRuleOccure is false here. The null
                    // branch keeps the default value of that parameter.
                    if (value == null)
                        SetMultipleRuleRawValues(JalderiaPolicyRuleType.BackupFiles, value);
                    else
                        SetMultipleRuleRawValues(JalderiaPolicyRuleType.BackupFiles, value.Select(v => v.JalderiaMetaItemSelection),
                            throwIfMoreThenOneRuleOccure: false);
                    IsDirty = true;
                }
                NotifyPropertyChanged("FileSelection");
            }
        }

        /// <summary>
        /// Backed by the ExcludeFiles rules. It uses the same wrapper type as FileSelection but a
        /// separate rule type, so inclusions and exclusions are stored apart.
        /// </summary>
        [RaisedProperty]
        internal IEnumerable<MetaItemSelection<FileMetaItemFields>> FileExclusion
        {
            get
            {
                lock (sync)
                {
                    var rules = GetMultipleRuleRawValues<MetaItemSelection>(JalderiaPolicyRuleType.ExcludeFiles);
                    return rules == null
                               ? null
                               : rules.Select(s => new MetaItemSelection<FileMetaItemFields>(s));
                }
            }
            set
            {
                lock (sync)
                {
                    // Both branches pass throwIfMoreThenOneRuleOccure: false.
                    if (value == null)
                        SetMultipleRuleRawValues(JalderiaPolicyRuleType.ExcludeFiles, value, throwIfMoreThenOneRuleOccure: false);
                    else
                        SetMultipleRuleRawValues(JalderiaPolicyRuleType.ExcludeFiles, value.Select(s => s.JalderiaMetaItemSelection),
                            throwIfMoreThenOneRuleOccure: false);
                    IsDirty = true;
                }
                NotifyPropertyChanged("FileExclusion");
            }
        }

        /// <summary>
        /// Stored as one SmartIncrement rule whose value is the whole collection, not one rule per
        /// item. Unlike most properties here, it has no [RaisedProperty] and raises no change
        /// notification.
        /// </summary>
        internal IEnumerable<MetaItemSelection<FileMetaItemFields>> SmartIncrementFiles
        {
            get
            {
                lock (sync)
                {
                    IEnumerable<MetaItemSelection<FileMetaItemFields>> res;
                    GetSingleRuleValue(JalderiaPolicyRuleType.SmartIncrement, out res);

                    return res;
                }
            }
            set
            {
                lock (sync)
                {
                    if (value == null)
                    {
                        SetSingleRuleValue(JalderiaPolicyRuleType.SmartIncrement, value);
                    }
                    else
                    {
                        // ToArray copies the caller's sequence at set time, so the rule holds
                        // fixed items and not a query that would be evaluated again later.
                        SetSingleRuleValue(JalderiaPolicyRuleType.SmartIncrement, value.ToArray());
                    }

                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Backed by the BackupExchange rules and wrapped with ExchangeMetaItemFields. A missing
        /// rule returns null.
        /// </summary>
        [RaisedProperty]
        internal IEnumerable<MetaItemSelection<ExchangeMetaItemFields>> ExchangeSelection
        {
            get
            {
                lock (sync)
                {
                    var selections = GetMultipleRuleRawValues<MetaItemSelection>(JalderiaPolicyRuleType.BackupExchange);
                    return selections == null
                               ? null
                               : selections.Select(s => new MetaItemSelection<ExchangeMetaItemFields>(s));
                }
            }
            set
            {
                lock (sync)
                {
                    if (value == null)
                        SetMultipleRuleRawValues(JalderiaPolicyRuleType.BackupExchange, value);
                    else
                        SetMultipleRuleRawValues(JalderiaPolicyRuleType.BackupExchange,
                            value.Select(s => s.JalderiaMetaItemSelection));
                    IsDirty = true;
                }
                NotifyPropertyChanged("ExchangeSelection");
            }
        }

        /// <summary>
        /// Backed by the BackupHyperV rules and wrapped with HyperVMetaItemFields.
        /// </summary>
        [RaisedProperty]
        internal IEnumerable<MetaItemSelection<HyperVMetaItemFields>> HyperVSelection
        {
            get
            {
                lock (sync)
                {
                    var selections = GetMultipleRuleRawValues<MetaItemSelection>(JalderiaPolicyRuleType.BackupHyperV);
                    return selections == null
                               ? null
                               : selections.Select(s => new MetaItemSelection<HyperVMetaItemFields>(s));
                }
            }
            set
            {
                lock (sync)
                {
                    // Both null and an empty sequence are rejected with ArgumentNullException, so
                    // this setter never leaves the policy without a Hyper-V selection.
                    if (value == null || !value.Any())
                        throw new ArgumentNullException("Selection");

                    SetMultipleRuleRawValues(JalderiaPolicyRuleType.BackupHyperV,
                        value.Select(s => s.JalderiaMetaItemSelection), throwIfMoreThenOneRuleOccure: false);
                    IsDirty = true;
                }
                NotifyPropertyChanged("HyperVSelection");
            }
        }

        /// <summary>
        /// Writer names are stored as raw strings, one ExcludedVssWriter rule value each, with no
        /// conversion either way.
        /// </summary>
        [RaisedProperty]
        internal IEnumerable<string> VssWriterExclusion
        {
            get
            {
                lock (sync)
                {
                    return GetMultipleRuleRawValues<string>(JalderiaPolicyRuleType.ExcludedVssWriter);
                }
            }
            set
            {
                lock (sync)
                {
                    // value is passed straight through, including null, with
                    // throwIfMoreThenOneRuleOccure set to false.
                    SetMultipleRuleRawValues(JalderiaPolicyRuleType.ExcludedVssWriter, value, throwIfMoreThenOneRuleOccure: false);
                    IsDirty = true;
                }
                NotifyPropertyChanged("VssWriterExclusion");
            }
        }

        /// <summary>
        /// A flag with no stored value: true means a BackupSystemState rule exists. Setting false
        /// removes the rule through SetRuleExistence.
        /// </summary>
        [RaisedProperty]
        internal bool SystemState
        {
            get
            {
                lock (sync)
                {
                    return GetRuleExistence(JalderiaPolicyRuleType.BackupSystemState);
                }
            }
            set
            {
                lock (sync)
                {
                    SetRuleExistence(JalderiaPolicyRuleType.BackupSystemState, value);
                    IsDirty = true;
                }
                NotifyPropertyChanged("SystemState");
            }
        }

        /// <summary>
        /// A presence flag backed by the UseExchangeReplica rule.
        /// </summary>
        [RaisedProperty]
        internal bool ExchangeUseReplica
        {
            get
            {
                lock (sync)
                {
                    return GetRuleExistence(JalderiaPolicyRuleType.UseExchangeReplica);
                }
            }
            set
            {
                lock (sync)
                {
                    SetRuleExistence(JalderiaPolicyRuleType.UseExchangeReplica, value);
                    IsDirty = true;
                }
                NotifyPropertyChanged("ExchangeUseReplica");
            }
        }

        /// <summary>
        /// A presence flag backed by the EnableCdp rule.
        /// </summary>
        [RaisedProperty]
        internal bool EnableCdp
        {
            get
            {
                lock (sync)
                {
                    return GetRuleExistence(JalderiaPolicyRuleType.EnableCdp);
                }
            }
            set
            {
                lock (sync)
                {
                    SetRuleExistence(JalderiaPolicyRuleType.EnableCdp, value);
                    IsDirty = true;
                }
                NotifyPropertyChanged("EnableCdp");
            }
        }

        /// <summary>
        /// A single CftFilesMasks rule that holds one raw MetaItemSelection, exposed with
        /// JalderiaMetaItemSearchFieldId fields.
        /// </summary>
        [RaisedProperty]
        internal MetaItemSelection<JalderiaMetaItemSearchFieldId> CftFilesMasks
        {
            get
            {
                lock (sync)
                {
                    MetaItemSelection mis;
                    // The bool result is not checked. The wrapper is always constructed from
                    // whatever value the out parameter receives.
                    GetSingleRuleValue(JalderiaPolicyRuleType.CftFilesMasks, out mis);
                    return new MetaItemSelection<JalderiaMetaItemSearchFieldId>(mis);
                }
            }
            set
            {
                lock (sync)
                {
                    // value is dereferenced directly, so it must be non-null.
                    SetSingleRuleValue(JalderiaPolicyRuleType.CftFilesMasks, value.JalderiaMetaItemSelection);
                    IsDirty = true;
                }
                NotifyPropertyChanged("CftFilesMasks");
            }
        }

        /// <summary>
        /// FileGroup objects are themselves entries in Rules, and their RuleType tells exclusions
        /// apart from protections. This property selects the ExcludeFileGroup ones.
        /// </summary>
        [RaisedProperty]
        internal IEnumerable<FileGroup> FileGroupExclusion
        {
            get
            {
                lock (sync)
                {
                    // The Where is deferred, so the result reflects Rules as it is when the caller
                    // enumerates it, not when the getter ran.
                    return Rules.OfType<FileGroup>().Where(rule => rule.RuleType == JalderiaPolicyRuleType.ExcludeFileGroup);
                }
            }
            set
            {
                if (value != null)
                {
                    // Validation runs before any change. An Id of Guid.Empty marks an unregistered
                    // group. A group typed BackupFileGroup belongs to FileGroupProtection, so
                    // either case throws and leaves Rules untouched.
                    if (value.Any(fileGroup => fileGroup.Id == Guid.Empty))
                        throw new InvalidOperationException("Cannot add unregistered file group.");
                    if (value.Any(fileGroup => fileGroup.RuleType == JalderiaPolicyRuleType.BackupFileGroup))
                        throw new InvalidOperationException("FileGroupExclusion cannot contains any file group protection items");
                }

                lock (sync)
                {
                    // ToArray takes a snapshot of the current exclusion groups first. Removing
                    // items from Rules while the deferred FileGroupExclusion query is still
                    // reading it would change the collection during enumeration.
                    foreach (var fileGroup in FileGroupExclusion.ToArray())
                    {
                        Rules.Remove(fileGroup);
                    }

                    // After the old exclusion groups are removed, a null value leaves none.
                    // Otherwise the new groups are added as rules in the order given.
                    if (value != null)
                    {
                        foreach (var fileGroup in value)
                        {
                            Rules.Add(fileGroup);
                        }
                    }
                }

                NotifyPropertyChanged("FileGroupExclusion");
            }
        }

        /// <summary>
        /// Mirrors FileGroupExclusion for groups typed BackupFileGroup. Each property replaces only
        /// its own RuleType, so setting one never removes groups of the other kind.
        /// </summary>
        [RaisedProperty]
        internal IEnumerable<FileGroup> FileGroupProtection
        {
            get
            {
                lock (sync)
                {
                    return Rules.OfType<FileGroup>().Where(rule => rule.RuleType == JalderiaPolicyRuleType.BackupFileGroup);
                }
            }
            set
            {
                if (value != null)
                {
                    // The same checks as the exclusion setter, except that ExcludeFileGroup items
                    // are the ones rejected here.
                    if (value.Any(fileGroup => fileGroup.Id == Guid.Empty))
                        throw new InvalidOperationException("Cannot add unregistered file group.");
                    if (value.Any(fileGroup => fileGroup.RuleType == JalderiaPolicyRuleType.ExcludeFileGroup))
                        throw new InvalidOperationException("FileGroupProtection cannot contains any file group exclusion items");
                }

                lock (sync)
                {
                    // Snapshot before removal for the same reason as in FileGroupExclusion.
                    foreach (var fileGroup in FileGroupProtection.ToArray())
                    {
                        Rules.Remove(fileGroup);
                    }

                    if (value != null)
                    {
                        foreach (var fileGroup in value)
                        {
                            Rules.Add(fileGroup);
                        }
                    }
                }

                NotifyPropertyChanged("FileGroupProtection");
            }
        }

        /// <summary>
        /// A presence flag backed by the ExcludeMSR rule.
        /// </summary>
        [RaisedProperty]
        internal bool ExcludeMsr
        {
            get
            {
                lock (sync)
                {
                    return GetRuleExistence(JalderiaPolicyRuleType.ExcludeMSR);
                }
            }
            set
            {
                lock (sync)
                {
                    SetRuleExistence(JalderiaPolicyRuleType.ExcludeMSR, value);
                    IsDirty = true;
                }
                NotifyPropertyChanged("ExcludeMsr");
            }
        }

        /// <summary>
        /// A presence flag backed by the SmartIncrementVss rule. Like SmartIncrementFiles, it
        /// raises no change notification.
        /// </summary>
        internal bool SmartIncrementVss
        {
            get
            {
                lock (sync)
                {
                    return GetRuleExistence(JalderiaPolicyRuleType.SmartIncrementVss);
                }
            }
            set
            {
                lock (sync)
                {
                    SetRuleExistence(JalderiaPolicyRuleType.SmartIncrementVss, value);
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// A presence flag backed by the SmartIncrementAll rule, with no change notification.
        /// </summary>
        internal bool SmartIncrementAll
        {
            get
            {
                lock (sync)
                {
                    return GetRuleExistence(JalderiaPolicyRuleType.SmartIncrementAll);
                }
            }
            set
            {
                lock (sync)
                {
                    SetRuleExistence(JalderiaPolicyRuleType.SmartIncrementAll, value);
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Converts each raw JalderiaSqlServerProtectionRule to a SqlServerProtectionRule by
        /// copying the database list and instance name, and converts back on set. No rules gives
        /// null.
        /// </summary>
        [RaisedProperty]
        internal IEnumerable<SqlServerProtectionRule> SqlBackupRules
        {
            get
            {
                lock (sync)
                {
                    IEnumerable<JalderiaSqlServerProtectionRule> sqlProtectionRule = GetMultipleRuleRawValues<JalderiaSqlServerProtectionRule>(JalderiaPolicyRuleType.BackupSqlServerRuleSet);
                    return sqlProtectionRule == null
                               ? null
                               : sqlProtectionRule.Select(r => new SqlServerProtectionRule
                                       {
                                           Databases = r.databases,
                                           SqlServerInstanceName = r.sqlServerInstanceName
                                       });
                }
            }
            set
            {
                lock (sync)
                {
                    // Both branches pass throwIfMoreThenOneRuleOccure: false. A null value is
                    // passed through, and otherwise each rule is rebuilt field by field.
                    if (value == null)
                        SetMultipleRuleRawValues(JalderiaPolicyRuleType.BackupSqlServerRuleSet, value, throwIfMoreThenOneRuleOccure: false);
                    else
                        SetMultipleRuleRawValues(JalderiaPolicyRuleType.BackupSqlServerRuleSet, value.Select(v =>
                            new JalderiaSqlServerProtectionRule
                                {
                                    databases = v.Databases,
                                    sqlServerInstanceName = v.SqlServerInstanceName
                                }), throwIfMoreThenOneRuleOccure: false);
                    IsDirty = true;
                }
                NotifyPropertyChanged("SqlBackupRules");
            }
        }

        /// <summary>
        /// A single rule in which only IsMultiServerBackup is carried between the SDK type and the
        /// raw type. A missing rule returns null.
        /// </summary>
        [RaisedProperty]
        internal MsSharePointProtectionRule SharePointBackupRule
        {
            get
            {
                lock (sync)
                {
                    JalderiaSharePointProtectionRule sharePointProtectionRule;
                    if (GetSingleRuleValue(JalderiaPolicyRuleType.BackupSharePointRuleSet, out sharePointProtectionRule))
                        return new MsSharePointProtectionRule()
                            {IsMultiServerBackup = sharePointProtectionRule.IsMultiServerBackup};
                    return null;
                }
            }
            set
            {
                lock (sync)
                {
                    // A null value is passed through to SetSingleRuleValue. Otherwise a new raw
                    // rule object is built that carries only IsMultiServerBackup.
                    if (value == null)
                        SetSingleRuleValue(JalderiaPolicyRuleType.BackupSharePointRuleSet, value);
                    else
                        SetSingleRuleValue(JalderiaPolicyRuleType.BackupSharePointRuleSet,
                            new JalderiaSharePointProtectionRule()
                                {IsMultiServerBackup = value.IsMultiServerBackup});
                    IsDirty = true;
                }
                NotifyPropertyChanged("SharePointBackupRule");
            }
        }

        /// <summary>
        /// A presence flag backed by the IoBlockRdnElm rule.
        /// </summary>
        [RaisedProperty]
        internal bool BlockRdnElm
        {
            get
            {
                lock (sync)
                {
                    return GetRuleExistence(JalderiaPolicyRuleType.IoBlockRdnElm);
                }
            }
            set
            {
                lock (sync)
                {
                    SetRuleExistence(JalderiaPolicyRuleType.IoBlockRdnElm, value);
                    IsDirty = true;
                }
                NotifyPropertyChanged("BlockRdnElm");
            }
        }

        /// <summary>
        /// A single string rule. The getter returns whatever the out parameter receives, without
        /// checking whether the rule exists.
        /// </summary>
        [RaisedProperty]
        internal string PreBackupScript
        {
            get
            {
                string res;
                GetSingleRuleValue(JalderiaPolicyRuleType.RunPreBackupScript, out res);
                return res;
            }
            set
            {
                // The value is stored as given, including null.
                SetSingleRuleValue(JalderiaPolicyRuleType.RunPreBackupScript, value);
                NotifyPropertyChanged("PreBackupScript");
            }
        }

        /// <summary>
        /// The same pattern as PreBackupScript, using the RunPostBackupScript rule.
        /// </summary>
        [RaisedProperty]
        internal string PostBackupScript
        {
            get
            {
                string res;
                GetSingleRuleValue(JalderiaPolicyRuleType.RunPostBackupScript, out res);
                return res;
            }
            set
            {
                // The value is stored as given, including null.
                SetSingleRuleValue(JalderiaPolicyRuleType.RunPostBackupScript, value);
                NotifyPropertyChanged("PostBackupScript");
            }
        }
        #endregion
    }
}
