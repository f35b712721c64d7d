/*
 * Enumerates the kinds of policy rule as 64-bit values and attaches metadata to each kind through
 * attributes: the type or types its parameter may take, a component mask, the agent applications
 * it is compatible with, and default values per policy type and component. Members fall into
 * blocks that start at explicit values such as 100, 250, 350 and 450. Inside a block, each member
 * without an initializer takes the previous value plus one. The attributes are not read here, so
 * any behaviour they drive lives in code that reflects over this enum. From DemandedBackupType
 * onward, every member sets its own value.
 */
using System;
using System.Collections;
using Jalderia.Base;

namespace Jalderia.Common
{
    /// <summary>
    /// The underlying type is long, so converting to or from int needs an explicit cast. Binary
    /// serialization of an enum records its number rather than its name, so renumbering a member
    /// changes what previously stored data decodes to.
    /// </summary>
    [Serializable]
    public enum JalderiaPolicyRuleType: long
    {
        /// <summary>
        /// Comes first with no initializer, so it is 0. default(JalderiaPolicyRuleType) and any
        /// unset field of this type read as Unknown, not as Undefined.
        /// </summary>
        Unknown,

        // All

        [JalderiaRuleParameterType(typeof(JalderiaScheduleRule))]
        [JalderiaComponentMask(JalderiaComponentFlag.All)]
        Schedule,

        /// <summary>
        /// Rules from Schedule through RetryDelay carry JalderiaComponentFlag.All in their component
        /// mask. The rules below PolicyAssignment carry no mask attribute.
        /// </summary>
        [JalderiaRuleParameterType(typeof(JalderiaActivationEventRule))]
        [JalderiaComponentMask(JalderiaComponentFlag.All)]
        ActivationEvent,

        /// <summary>
        /// Counting on from Schedule at 1 and ActivationEvent at 2, MailRecipients is 3,
        /// MaxRetryCount 4 and RetryDelay 5.
        /// </summary>
        [JalderiaRuleParameterType(typeof(JalderiaMailMessageRule))]
        [JalderiaComponentMask(JalderiaComponentFlag.All)]
        MailRecipients,

        /// <summary>
        /// Spelled as int here and as Int32 on later members such as SnapshotCreateAttemptNumber.
        /// Both typeof forms yield the same System.Type.
        /// </summary>
        [JalderiaRuleParameterType(typeof(int))]
        [JalderiaComponentMask(JalderiaComponentFlag.All)]
        MaxRetryCount,

        [JalderiaRuleParameterType(typeof(TimeSpan))]
        [JalderiaComponentMask(JalderiaComponentFlag.All)]
        RetryDelay,

        /// <summary>
        /// PolicyAssignment is 6 and takes a SearchFilter parameter.
        /// </summary>
        [JalderiaRuleParameterType(typeof(SearchFilter))]
        PolicyAssignment,

        /// <summary>
        /// WakeOnLan is 7 and SingleTarget 8. Neither has any attribute, so a lookup of their
        /// parameter type or agent applications finds nothing declared.
        /// </summary>
        WakeOnLan,

        SingleTarget,



        // Backup

        [JalderiaRuleParameterType(typeof(Guid))]
        BackupStorage = 100,

        /// <summary>
        /// Marked obsolete without a message, so using it only raises a compiler warning. It still
        /// holds 101. Deleting it would move VolumeProtection from 102 to 101 and pull every
        /// implicit member down by one as far as IgnoreFat32WindowsLimitations, leaving 157 unused
        /// before the explicit TemporaryStorage = 158.
        /// </summary>
        [Obsolete]
        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Volumes, JalderiaAgentApplicationType.Exchange })]
        FullProtection,

        /// <summary>
        /// VolumeProtection carries both a typed and an untyped JalderiaRuleParameterType attribute.
        /// Code that reads these attributes has to expect more than one on a single member.
        /// </summary>
        [JalderiaRuleParameterType(typeof(MetaItemSelection))]
        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Volumes, JalderiaAgentApplicationType.Linux })]
        [JalderiaRuleParameterType]
        VolumeProtection,

        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Files })]
        [JalderiaRuleParameterType(typeof(MetaItemSelection))]
        FileProtection,

        [JalderiaRuleParameterType(typeof(MetaItemSelection))]
        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Volumes })]
        SystemStateProtection,

        /// <summary>
        /// ExchangeProtection declares two parameter types, JalderiaExchangeProtectionRule and
        /// MetaItemSelection, plus an untyped marker.
        /// </summary>
        [JalderiaRuleParameterType(typeof(JalderiaExchangeProtectionRule))]
        [JalderiaRuleParameterType(typeof(MetaItemSelection))]
        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Exchange })]
        [JalderiaRuleParameterType]
        ExchangeProtection,

        [JalderiaRuleParameterType(typeof(JalderiaBackupIntervalRule))]
        BackupInterval,

        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Volumes, JalderiaAgentApplicationType.Linux })]
        [JalderiaRuleParameterType(typeof(MetaItemSelection))]
        FileExclusion,

        [JalderiaRuleParameterType(typeof(string))]
        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Volumes })]
        VssWriterExclusion,

        /// <summary>
        /// Rules with no JalderiaCompatibleAgentApplications attribute declare no agent application
        /// restriction here.
        /// </summary>
        [JalderiaRuleParameterType(typeof(EsxVmProtectionRule))]
        EsxVmProtection,

        /// <summary>
        /// VirtualizationSupport is obsolete yet keeps its place at 110, which holds CdpSupport at
        /// 111.
        /// </summary>
        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Volumes })]
        [Obsolete]
        VirtualizationSupport,

        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Volumes })]
        CdpSupport,

        [JalderiaRuleParameterType(typeof(string))]
        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Volumes })]
        VirtualMachineNameSuffix,

        /// <summary>
        /// PreallocatedVirtualDisk (113) takes a bool. PREALLOCATED_VIRTUAL_DISK at 1559 is a
        /// separate member with its own value and no attributes.
        /// </summary>
        [JalderiaRuleParameterType(typeof(bool))]
        PreallocatedVirtualDisk,

        [JalderiaRuleParameterType(typeof(string[]))]
        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Volumes })]
        EsxVirtualNetworks,

        [JalderiaRuleParameterType(typeof(string))]
        VirtualMachineName,

        [JalderiaRuleParameterType(typeof(Guid))]
        BackupCatalog,

        [JalderiaRuleParameterType(typeof(DateTime))]
        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Volumes, JalderiaAgentApplicationType.Exchange })]
        RecoveryTime,

        [JalderiaRuleParameterType(typeof(JalderiaEsxVmLocation))]
        EsxVmLocation,

        /// <summary>
        /// LifetimeRetention is 119. LIFETIME_RETENTION at 1561 is a distinct member, so the two
        /// never compare equal.
        /// </summary>
        [JalderiaRuleParameterType(typeof(JalderiaLifetimeRetentionRule))]
        LifetimeRetention,

        [JalderiaRuleParameterType(typeof(JalderiaGfsRetentionRule))]
        GfsRetention,

        [JalderiaRuleParameterType(typeof(int))]
        TohRetention,

        /// <summary>
        /// ExcludeMsr is 122. ExcludeMSR at 1624 differs only in letter case, so a name lookup must
        /// be case-sensitive to tell them apart.
        /// </summary>
        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Volumes })]
        ExcludeMsr,

        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Volumes })]
        [JalderiaRuleParameterType(typeof(JalderiaCdpRestartAction))]
        CdpRestartAction,

        /// <summary>
        /// OverwriteExisting (124) and VmSelectionOptimization (125) declare no attributes.
        /// </summary>
        OverwriteExisting,

        VmSelectionOptimization,

        [JalderiaRuleParameterType(typeof(int))]
        SimultaneousVmCount,

        /// <summary>
        /// The obsolete message points to AllowChangeLayout. The two keep separate values, 127 and
        /// 155, so data holding 127 still decodes as ChangeLayoutProhibited.
        /// </summary>
        [Obsolete("Use AllowChangeLayout")]
        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Volumes })]
        ChangeLayoutProhibited,

        [JalderiaRuleParameterType(typeof(string[]))]
        BackupItemPath,

        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Exchange })]
        ExchangeUseReplica,

        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Exchange })]
        ExchangeUseExistingLogs,

        /// <summary>
        /// JalderiaRuleParameterType appears twice on ExchangeRestoreToRSG (131). That compiles
        /// only because the attribute allows multiple use on one target.
        /// </summary>
        [JalderiaRuleParameterType(typeof(JalderiaExchange2K7CreateRecoveryStorageGroupRule))]
        [JalderiaRuleParameterType]
        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Exchange })]
        ExchangeRestoreToRSG,

        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Exchange })]
        BlockRdnElm,

        /// <summary>
        /// AdvancedTransportModes (133) pairs a string parameter with the untyped marker and
        /// declares no agent application.
        /// </summary>
        [JalderiaRuleParameterType(typeof(string))]
        [JalderiaRuleParameterType]
        AdvancedTransportModes,

        [JalderiaRuleParameterType(typeof(JalderiaExchange2K7DialtoneRule))]
        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Exchange })]
        Exchange2K7DialTone,

        [JalderiaRuleParameterType(typeof(string[]))]
        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Volumes })]
        FileRecoveryDestination,

        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Volumes })]
        IdentifyByMacAddress,

        RestoreDisksOnly,

        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Exchange })]
        [JalderiaRuleParameterType(typeof(JalderiaExchangeRestoreToNewLocationRule))]
        ExchangeRestoreToNewLocation,

        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Volumes })]
        [JalderiaRuleParameterType(typeof(bool))]
        FilesReplaceOnRestart,
        
        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Exchange })]
        [JalderiaRuleParameterType(typeof(JalderiaExchangeRestoreMailboxesRule))]
        ExchangeRestoreMailboxes,

        
        /// <summary>
        /// BackupMode names both this member (141) and its parameter type. Inside typeof only type
        /// names are looked up, so typeof(BackupMode) refers to the type, not to this member. The
        /// same holds for ReportParameters, TestScenario and ClusterBackupStrategy.
        /// </summary>
        [Obsolete]
        [JalderiaRuleParameterType(typeof(BackupMode))]
        BackupMode,

        [JalderiaRuleParameterType]
        [JalderiaRuleParameterType(typeof(MetaItemSelection))]
        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.HyperV })]
        HyperVProtection,

        [JalderiaRuleParameterType(typeof(JalderiaHyperVRestoreToNewLocationRule))]
        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.HyperV })]
        HyperVRestoreToNewLocation,

        [JalderiaRuleParameterType(typeof(bool))]
        ScrubbedVirtualDisk,

        /// <summary>
        /// AdvancedVssRequesterLog (145) takes an array of Guid.
        /// ADVANCED_VSS_REQUESTER_LOGS_COLLECTION at 1600 is a separate member.
        /// </summary>
        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Volumes, JalderiaAgentApplicationType.Exchange })]
        [JalderiaRuleParameterType(typeof(Guid[]))]
        AdvancedVssRequesterLog,

        [JalderiaRuleParameterType(typeof(int))]
        MaxSessionCount,

        /// <summary>
        /// FileGroupExclusion (147) takes an array of MetaItemSelection, where FileExclusion takes
        /// a single one.
        /// </summary>
        [JalderiaRuleParameterType(typeof(MetaItemSelection[]))]
        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Volumes, JalderiaAgentApplicationType.Linux })]
        FileGroupExclusion,

        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Files })]
        [JalderiaRuleParameterType(typeof(MetaItemSelection[]))]
        FileGroupProtection,

        [JalderiaRuleParameterType]
        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.SqlServer })]
        [JalderiaRuleParameterType(typeof(JalderiaSqlServerProtectionRule))]
        SqlServerProtection,

        [JalderiaRuleParameterType(typeof(JalderiaSqlServerRestoreRule))]
        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.SqlServer })]
        SqlServerRestore,

        [JalderiaRuleParameterType(typeof(Guid))]
        BackupSession,

        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Volumes })]
        ProportionalResizeProhibited,
        
        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Volumes })]
        PreserveSpaceUnallocated,
        
        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Volumes })]
        UseNewRecovery,
        
        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Volumes })]
        AllowChangeLayout,

        [JalderiaRuleParameterType]
        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.SharePoint })]
        [JalderiaRuleParameterType(typeof(JalderiaSharePointProtectionRule))]
        SharePointProtection,

        /// <summary>
        /// Counting from BackupStorage = 100, IgnoreFat32WindowsLimitations is 157. The explicit
        /// 158 on TemporaryStorage therefore equals what implicit numbering would have given it.
        /// </summary>
        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Volumes })]
        IgnoreFat32WindowsLimitations,

        /// <summary>
        /// TemporaryStorage and SharePointRestore are both set to 158, making them one value under
        /// two names. They compare equal, a switch cannot hold case labels for both, and ToString
        /// returns a single name for either.
        /// </summary>
        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Volumes })]
        [JalderiaRuleParameterType(typeof(Guid))]
        TemporaryStorage = 158,

        [JalderiaRuleParameterType(typeof(JalderiaSharePointRestoreRule))]
        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.SharePoint })]
        SharePointRestore = 158,

        /// <summary>
        /// Declares two alternative parameter types, a string and a JalderiaMetaItemInfo.
        /// </summary>
        [JalderiaRuleParameterType(typeof(string))]
        [JalderiaRuleParameterType(typeof(JalderiaMetaItemInfo))]
        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Volumes })]
        VolumeRecoveryDestination,

        /// <summary>
        /// Numbering continues from the shared 158, so VolumeRecoveryDestination is 159 and
        /// PreBackupScript 160.
        /// </summary>
        [JalderiaRuleParameterType(typeof(string))]
        PreBackupScript,

        /// <summary>
        /// PostBackupScript (161) declares no parameter type, although PreBackupScript declares
        /// string. RunPreBackupScript and RunPostBackupScript at 1628 and 1629 are separate
        /// members.
        /// </summary>
        PostBackupScript,

        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Volumes })]
        CdpTrackFilesOnly,

        /// <summary>
        /// TemporaryStorageInfo (163) uses JalderiaStorageInfo, as do ExportedTempStorageInfo and
        /// AttachStorageInfo.
        /// </summary>
        [JalderiaRuleParameterType(typeof(JalderiaStorageInfo))]
        TemporaryStorageInfo,

        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Volumes })]
        RecoveryScheme,

        [JalderiaRuleParameterType(typeof(GuestOsScriptInfo))]
        GuestOsScript,

        [JalderiaRuleParameterType(typeof(int))]
        HardwareVersion,

        /// <summary>
        /// VmAutoPowerOn is 167 and VmRestoreAsCheckpoint 168. Inserting a member between them
        /// would raise every later implicit value by one, up to NetAppProtection.
        /// </summary>
        VmAutoPowerOn,
        VmRestoreAsCheckpoint,

        /// <summary>
        /// SmartIncrementFiles, SmartIncrementVss and SmartIncrementAll are 169, 170 and 171.
        /// SmartIncrement at 1614 is unrelated.
        /// </summary>
        [JalderiaRuleParameterType(typeof(MetaItemSelection[]))]
        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Volumes })]
        SmartIncrementFiles,

        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Volumes })]
        SmartIncrementVss,

        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Volumes })]
        SmartIncrementAll,

        [JalderiaRuleParameterType(typeof(EsxConfigurationProtectionRule))]
        EsxConfigurationProtection,

        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.HyperV })]
        RegisterClusterRole,

        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Volumes })]
        RestoreOnUnallocated,

        [JalderiaRuleParameterType(typeof(TimeSpan))]
        [JalderiaRuleParameterType]
        RetryTaskOnBSAvailable,

        /// <summary>
        /// Parameter types from other namespaces are written with partial qualification under
        /// Jalderia.Base.
        /// </summary>
        [JalderiaRuleParameterType(typeof(Base.Vss.VssGuestSnapshotType))]
        GuestSnapshotType,

        /// <summary>
        /// CreateCustomAttributes (177), CreateVmAnnotation (178) and SkipIndependentDisks (179)
        /// carry no attributes.
        /// </summary>
        CreateCustomAttributes,

        CreateVmAnnotation,

        SkipIndependentDisks,

        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Volumes })]
        ChangedFilesTracking,

        [JalderiaRuleParameterType(typeof(Base.VMware.EsxVmRestoreOriginalUuids))]
        RestoreOriginalUuids,

        /// <summary>
        /// NetAppProtection is 182, the last implicit value of this run. Values 183 and 184 stay
        /// unused because SnapshotCreateAttemptNumber is set to 185.
        /// </summary>
        [JalderiaRuleParameterType(typeof(Base.NetApp.NetAppESeriesProtectionParams))]
        NetAppProtection,

        /// <summary>
        /// Gives a default of 4 for the EsxAgentConfiguration policy type and the EsxAgent
        /// component. The fourth argument is null, whereas the long-valued database-maintenance
        /// defaults pass typeof(long).
        /// </summary>
        [JalderiaPolicyRuleDefaultConfigurationValue(JalderiaPolicyType.EsxAgentConfiguration, JalderiaComponentFlag.EsxAgent, 4, null)]
        [JalderiaRuleParameterType(typeof(Int32))]
        SnapshotCreateAttemptNumber = 185,

        /// <summary>
        /// ForciblyIncludeSystemWriterInSnapshot follows the explicit 185 and so is 186.
        /// </summary>
        ForciblyIncludeSystemWriterInSnapshot,

        /// <summary>
        /// Four attributes give the same default, 5000, for the Replication policy type, one per
        /// listed component. A component not listed, such as MessageBus, gets no default from here.
        /// </summary>
        [JalderiaRuleParameterType(typeof(Int32))]
        [JalderiaPolicyRuleDefaultConfigurationValue(JalderiaPolicyType.Replication, JalderiaComponentFlag.EventManager, 5000, null)]
        [JalderiaPolicyRuleDefaultConfigurationValue(JalderiaPolicyType.Replication, JalderiaComponentFlag.TaskManager, 5000, null)]
        [JalderiaPolicyRuleDefaultConfigurationValue(JalderiaPolicyType.Replication, JalderiaComponentFlag.Directory, 5000, null)]
        [JalderiaPolicyRuleDefaultConfigurationValue(JalderiaPolicyType.Replication, JalderiaComponentFlag.CredentialsManager, 5000, null)]
        ReplicationInterval = 200,

        /// <summary>
        /// ReplicaRequestInterval is 201 and repeats the same four components and 5000 values in a
        /// different order. The two lists are independent, so editing one does not change the
        /// other.
        /// </summary>
        [JalderiaRuleParameterType(typeof(Int32))]
        [JalderiaPolicyRuleDefaultConfigurationValue(JalderiaPolicyType.Replication, JalderiaComponentFlag.Directory, 5000, null)]
        [JalderiaPolicyRuleDefaultConfigurationValue(JalderiaPolicyType.Replication, JalderiaComponentFlag.CredentialsManager, 5000, null)]
        [JalderiaPolicyRuleDefaultConfigurationValue(JalderiaPolicyType.Replication, JalderiaComponentFlag.EventManager, 5000, null)]
        [JalderiaPolicyRuleDefaultConfigurationValue(JalderiaPolicyType.Replication, JalderiaComponentFlag.TaskManager, 5000, null)]
        ReplicaRequestInterval,

        
        // Installation
        [JalderiaRuleParameterType(typeof(InstallationParameters))]
        InstallationBehavior = 250,
        /// <summary>
        /// InstallationBehavior opens at 250, so RetryInstallation is 251 and KeepAlienInstance
        /// 252.
        /// </summary>
        [JalderiaRuleParameterType(typeof(TimeSpan))]
        RetryInstallation,
        KeepAlienInstance,


        
        // Common Maintenance

        StorageMigration = 300,



        // Storage Maintenance

        [JalderiaRuleParameterType]
        [JalderiaRuleParameterType(typeof(Guid[]))]
        MaintainedStorages = 350,
        
        /// <summary>
        /// Following MaintainedStorages = 350, PurgeArchivedOnly is 351 and CheckIntegrity 352.
        /// PurgeArchivedFilesOnly at 1672 is a separate member.
        /// </summary>
        PurgeArchivedOnly,

        /// <summary>
        /// CheckIntegrity carries three parameter attributes: the untyped marker,
        /// JalderiaCheckIntegrityRule and an array of Guid.
        /// </summary>
        [JalderiaRuleParameterType]
        [JalderiaRuleParameterType(typeof(JalderiaCheckIntegrityRule))]
        [JalderiaRuleParameterType(typeof(Guid[]))]
        CheckIntegrity,


        
        // Tasks Maintenance

        [JalderiaRuleParameterType(typeof(JalderiaMaintenanceMode))]
        MaintenanceMode,

        /// <summary>
        /// ScheduledTaskExpirationInterval is 354. 15*60*1000 is evaluated at compile time as an
        /// int, 900,000, well below Int32.MaxValue, so no L suffix is needed. It goes with null as
        /// the fourth argument.
        /// </summary>
        [JalderiaPolicyRuleDefaultConfigurationValue(JalderiaPolicyType.TasksMaintenance, JalderiaComponentFlag.TaskManager, 15*60*1000, null)]
        [JalderiaRuleParameterType(typeof(Int32))]
        ScheduledTaskExpirationInterval,

        /// <summary>
        /// RunningTaskExpirationInterval (355) gets the same 900,000 for the same policy type and
        /// component.
        /// </summary>
        [JalderiaRuleParameterType(typeof(Int32))]
        [JalderiaPolicyRuleDefaultConfigurationValue(JalderiaPolicyType.TasksMaintenance, JalderiaComponentFlag.TaskManager, 15*60*1000, null)]
        RunningTaskExpirationInterval,

        /// <summary>
        /// ExpirationInspectionInterval (356): 5*60*1000 evaluates to 300,000.
        /// </summary>
        [JalderiaPolicyRuleDefaultConfigurationValue(JalderiaPolicyType.TasksMaintenance, JalderiaComponentFlag.TaskManager, 5*60*1000, null)]
        [JalderiaRuleParameterType(typeof(Int32))]
        ExpirationInspectionInterval,

        /// <summary>
        /// RetriedTaskExpirationInterval (357) declares Int32 but, unlike the three intervals
        /// above, has no default attribute.
        /// </summary>
        [JalderiaRuleParameterType(typeof(Int32))]
        RetriedTaskExpirationInterval,

        /// <summary>
        /// SubscriptionInterval (358) switches the policy type to MessageBusMaintenance and the
        /// component to MessageBus. 5*60*1000 again gives 300,000.
        /// </summary>
        [JalderiaPolicyRuleDefaultConfigurationValue(JalderiaPolicyType.MessageBusMaintenance, JalderiaComponentFlag.MessageBus, 5*60*1000, null)]
        [JalderiaRuleParameterType(typeof(Int32))]
        SubscriptionInterval,

        /// <summary>
        /// MaxMessageCount (359) defaults to 256 for the same policy type and component.
        /// </summary>
        [JalderiaPolicyRuleDefaultConfigurationValue(JalderiaPolicyType.MessageBusMaintenance, JalderiaComponentFlag.MessageBus, 256, null)]
        [JalderiaRuleParameterType(typeof(Int32))]
        MaxMessageCount,

        [JalderiaRuleParameterType(typeof(Int32))]
        DeliveryDelay,

        /// <summary>
        /// FullBackupLeavingCriteria (361) is the only member here whose parameter is a Double.
        /// </summary>
        [JalderiaRuleParameterType(typeof(Double))]
        FullBackupLeavingCriteria,

        /// <summary>
        /// RetentionAfterComplete is 362, the end of the run begun at 350. EventJournalRetention
        /// jumps to 400.
        /// </summary>
        RetentionAfterComplete,

        // Event Journal

        [JalderiaRuleParameterType(typeof(JalderiaEventJournalRetentionRule))]
        EventJournalRetention = 400,



        // Report

        [JalderiaRuleParameterType(typeof(JalderiaReportStorageRule))]
        ReportStorage = 450,
        /// <summary>
        /// PartitionAlignment takes 451 from ReportStorage = 450. ComputerReportFilter restarts at
        /// 500.
        /// </summary>
        PartitionAlignment,

        /// <summary>
        /// Hashtable is the non-generic collection from System.Collections, the only reason that
        /// namespace is imported. All three report filters use it.
        /// </summary>
        [JalderiaRuleParameterType(typeof(Hashtable))]
        ComputerReportFilter = 500,

        [JalderiaRuleParameterType(typeof(Hashtable))]
        PolicyReportFilter,

        [JalderiaRuleParameterType(typeof(Hashtable))]
        StorageReportFilter,

        [JalderiaRuleParameterType(typeof(string))]
        ReportDocumentPath,

        [JalderiaRuleParameterType(typeof(ReportParameters))]
        ReportParameters,



        // Installation tasks

        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Pat })]
        RebootProhibited = 550,

        /// <summary>
        /// Counting from RebootProhibited = 550, UninstallIfSuccess is 551, VirtualDiskPath 552 and
        /// ShutdownAfter 553. All four are restricted to the Pat application.
        /// </summary>
        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Pat })]
        UninstallIfSuccess,

        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Pat })]
        [JalderiaRuleParameterType(typeof(string))]
        VirtualDiskPath,

        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Pat })]
        ShutdownAfter,

        /// <summary>
        /// VmShutdownBefore through VmWaitForShutdown (554 to 557) carry no attributes, so the Pat
        /// restriction stops at ShutdownAfter.
        /// </summary>
        VmShutdownBefore,

        VmStartupAfter,

        VmStartupAfterIfRunning,

        VmWaitForShutdown,

        /// <summary>
        /// VmPath is 558 and takes an array of string.
        /// </summary>
        [JalderiaRuleParameterType(typeof(string[]))]
        VmPath,



        // Common Tasks

        [JalderiaRuleParameterType(typeof(string))]
        ScriptFile = 600,

        /// <summary>
        /// Following ScriptFile = 600, ScriptParameters is 601 and ScriptOptions 602.
        /// </summary>
        [JalderiaRuleParameterType(typeof(string))]
        ScriptParameters,

        [JalderiaRuleParameterType(typeof(string))]
        ScriptOptions,



        // Notification

        [JalderiaRuleParameterType("EventNotificationParameters")]
        EventNotification = 652,
        
        /// <summary>
        /// TaskNotification is 651 while EventNotification above it is 652, so declaration order
        /// and numeric order differ. Enum.GetValues sorts by value and lists TaskNotification
        /// first, and 650 stays unused. Both name their parameter by a string instead of a typeof,
        /// as do DomainComputerCrawling, ComputerCrawlingTimeoutRule and TicketCollector.
        /// </summary>
        [JalderiaRuleParameterType("TaskNotificationParameters")]
        TaskNotification = 651,



        // Computer Crawling

        [JalderiaRuleParameterType("DomainComputerCrawling")]
        DomainComputerCrawling = 700,

        /// <summary>
        /// ComputerCrawlingRepeatInterval is 701 and ComputerCrawlingTimeoutRule 702.
        /// </summary>
        [JalderiaRuleParameterType(typeof(int))]
        ComputerCrawlingRepeatInterval,

        [JalderiaRuleParameterType("ComputerCrawlingTimeoutParameters")]
        ComputerCrawlingTimeoutRule,



        // Computer online tracking

        ComputersOnlineTracking = 750,

        /// <summary>
        /// RepeatInterval is 751. Its default of 60000 for the ComputerOnlineTracking policy type
        /// and the Directory component is a plain int. ComputerOnlineTrackingRepeatInterval at 850
        /// is a separate member with no default.
        /// </summary>
        [JalderiaRuleParameterType(typeof(int))]
        [JalderiaPolicyRuleDefaultConfigurationValue(JalderiaPolicyType.ComputerOnlineTracking, JalderiaComponentFlag.Directory, 60000, null)]
        RepeatInterval,



        // Archiving

        ArchiveAfterComplete = 800,
        
        /// <summary>
        /// ArchiveStorage, RetreiveStorage and ArchiveIncrementOnly all use JalderiaArchiveStorageRule
        /// as their parameter.
        /// </summary>
        [JalderiaRuleParameterType(typeof(JalderiaArchiveStorageRule))]
        ArchiveStorage,
        
        /// <summary>
        /// After ArchiveAfterComplete = 800, ArchiveStorage is 801, RetreiveStorage 802 and
        /// ArchiveIncrementOnly 803.
        /// </summary>
        [JalderiaRuleParameterType(typeof(JalderiaArchiveStorageRule))]
        RetreiveStorage,
        
        [JalderiaRuleParameterType(typeof(JalderiaArchiveStorageRule))]
        ArchiveIncrementOnly,



        // Computers Online Tracking

        [JalderiaRuleParameterType(typeof(Int32))]
        ComputerOnlineTrackingRepeatInterval = 850,



        // Storage Tickets

        [JalderiaRuleParameterType(typeof(Int32))]
        StorageTicketTimeout = 901,

        /// <summary>
        /// TicketCollector is 902 because StorageTicketTimeout opens this block at 901, leaving 900
        /// unused.
        /// </summary>
        [JalderiaRuleParameterType("StorageTicketCount")]
        TicketCollector,



        // Database Maintenance

        [JalderiaPolicyRuleDefaultConfigurationValue(JalderiaPolicyType.DataBaseMaintenance, JalderiaComponentFlag.TaskManager, 60 * 60 * 1000L, typeof(long))]
        [JalderiaPolicyRuleDefaultConfigurationValue(JalderiaPolicyType.DataBaseMaintenance, JalderiaComponentFlag.EventManager, 60 * 60 * 1000L, typeof(long))]
        [JalderiaRuleParameterType(typeof(long))]
        RetentionInterval = 951,

        /// <summary>
        /// MaxTaskLifetime is 952. 30*24*60*60*1000L is 2,592,000,000 and 31*24*60*60*1000L is
        /// 2,678,400,000, both above Int32.MaxValue (2,147,483,647). Without the L suffix the
        /// constant would overflow int and fail to compile. RetentionInterval above uses
        /// 60*60*1000L, 3,600,000, which fits int but is long like its typeof(long) argument.
        /// </summary>
        [JalderiaPolicyRuleDefaultConfigurationValue(JalderiaPolicyType.DataBaseMaintenance, JalderiaComponentFlag.EventManager, 30 * 24 * 60 * 60 * 1000L, typeof(long))]
        [JalderiaPolicyRuleDefaultConfigurationValue(JalderiaPolicyType.DataBaseMaintenance, JalderiaComponentFlag.TaskManager, 31 * 24 * 60 * 60 * 1000L, typeof(long))]
        [JalderiaRuleParameterType(typeof(long))]
        MaxTaskLifetime,

        /// <summary>
        /// The product is evaluated left to right: 3650*24*60*60 is computed as an int,
        /// 315,360,000, and only the final *1000L widens it to long, giving 315,360,000,000. A
        /// leading factor above 24,855 would overflow int before the L took effect.
        /// </summary>
        [JalderiaPolicyRuleDefaultConfigurationValue(JalderiaPolicyType.DataBaseMaintenance, JalderiaComponentFlag.EventManager, 31 * 24 * 60 * 60 * 1000L, typeof(long))]
        [JalderiaPolicyRuleDefaultConfigurationValue(JalderiaPolicyType.DataBaseMaintenance, JalderiaComponentFlag.TaskManager, 3650 * 24 * 60 * 60 * 1000L, typeof(long))]
        [JalderiaRuleParameterType(typeof(long))]
        MaxTaskArchiveLifetime,


        //SIB maintenance

        [JalderiaRuleParameterType(typeof(Guid))]
        SibStorageId = 1001,

        /// <summary>
        /// CycleRepeatInterval is 1002. Its default is the long literal 60000L with typeof(long),
        /// whereas RepeatInterval's equal default of 60000 is an int passed with null.
        /// </summary>
        [JalderiaPolicyRuleDefaultConfigurationValue(JalderiaPolicyType.SibStorageCheckIntegrity, JalderiaComponentFlag.SibStorage, 60000L, typeof(long))]
        [JalderiaRuleParameterType(typeof(long))]
        [JalderiaRuleParameterType]
        CycleRepeatInterval,
        

        
        // Wipe task

        [JalderiaRuleParameterType(typeof(JalderiaWipeParametersRule))]
        [JalderiaCompatibleAgentApplications(new JalderiaAgentApplicationType[] { JalderiaAgentApplicationType.Wipe })]
        WipeParameters = 1051,



        // Virtualization tasks

        [JalderiaRuleParameterType(typeof(VirtualizationCommands))]
        VirtualizationCommand = 1101,

        /// <summary>
        /// Following VirtualizationCommand = 1101, DisableNetwork is 1102, AdjustOs 1103 and
        /// ApplicationVirtualizationParams 1104.
        /// </summary>
        DisableNetwork,

        [JalderiaRuleParameterType(typeof(string))]
        AdjustOs,

        /// <summary>
        /// ApplicationVirtualizationParams declares two parameter types by their full
        /// Jalderia.Common.GranularRecovery names, one of which shares the member's own name.
        /// </summary>
        [JalderiaRuleParameterType(typeof(Jalderia.Common.GranularRecovery.GranularRecoveryVirtualizationParams))]
        [JalderiaRuleParameterType(typeof(Jalderia.Common.GranularRecovery.ApplicationVirtualizationParams))]
        ApplicationVirtualizationParams,



        // Takss tasks

        [JalderiaRuleParameterType(typeof(JalderiaTaskEmulationRule))]
        TaskEmulation = 1151,

        /// <summary>
        /// The raw backup and raw restore emulation rules share JalderiaRawEmulationRule.
        /// </summary>
        [JalderiaRuleParameterType(typeof(JalderiaRawEmulationRule))]
        TaskBackupRawEmulation,

        /// <summary>
        /// TaskRestoreRawEmulation is 1153 and VolumeBackupEmulation 1154.
        /// jalderiaVolumeBackupEmulationRule at 1565 is a separate member.
        /// </summary>
        [JalderiaRuleParameterType(typeof(JalderiaRawEmulationRule))]
        TaskRestoreRawEmulation,

        [JalderiaRuleParameterType(typeof(JalderiaVolumeBackupEmulationParam))]
        VolumeBackupEmulation,



        // Storage

        [JalderiaRuleParameterType(typeof(Guid))]
        RebuildStorage = 1201,

        /// <summary>
        /// RebuildCatalog is 1202. RebuildStorageId at 1671 is distinct from RebuildStorage at
        /// 1201.
        /// </summary>
        [JalderiaRuleParameterType(typeof(Guid))]
        RebuildCatalog,



        // Logs Collector task

        [JalderiaRuleParameterType(typeof(Guid))]
        LogsCollectorTargetComputer = 1251,

        /// <summary>
        /// CollectLogsFromDate is 1252. LogCollectionFromDateTime and LogCollectionToDateTime at
        /// 1605 and 1606 are separate members.
        /// </summary>
        [JalderiaRuleParameterType(typeof(DateTime))]
        CollectLogsFromDate,

        [JalderiaRuleParameterType(typeof(DateTime))]
        CollectLogsToDate, //1253



        // Export Tasks
        [JalderiaRuleParameterType(typeof(Guid))]
        ExportedStorage = 1301,
        [JalderiaRuleParameterType(typeof(Guid))]
        ExportedCatalog,
        [JalderiaRuleParameterType(typeof(Guid))]
        ExportedSession,
        
        /// <summary>
        /// ExportStorageParameters (1304) and ExportVirtualDiskParameters (1306) declare no
        /// parameter type, though their neighbours do.
        /// </summary>
        ExportStorageParameters,

        [JalderiaRuleParameterType(typeof(string))]
        ExportFolderPath,

        ExportVirtualDiskParameters,

        [JalderiaRuleParameterType(typeof(HypervisorType))]
        ExportHyperVisorType,

        /// <summary>
        /// ExportedTempStorageInfo ends the export block at 1308. AttachStorageInfo jumps to 1351.
        /// </summary>
        [JalderiaRuleParameterType(typeof(JalderiaStorageInfo))]
        ExportedTempStorageInfo,

        [JalderiaRuleParameterType(typeof(JalderiaStorageInfo))]
        AttachStorageInfo = 1351,

        [JalderiaRuleParameterType(typeof(TestScenario))]
        TestScenario = 1401,


        // Backup Cluster
        
        [JalderiaRuleParameterType(typeof(ClusterBackupStrategy))]
        ClusterBackupStrategy = 1451,


        // Exchange Export

        [JalderiaRuleParameterType(typeof(MetaItemSelection))]
        ExchangeExportSelection = 1501,
        /// <summary>
        /// Each Exchange export member sets its value explicitly, 1502 through 1505, each one above
        /// the last. Reordering these lines leaves their values unchanged.
        /// </summary>
        [JalderiaRuleParameterType(typeof(String))]
        ExchangeExportPst = 1502,
        [JalderiaRuleParameterType(typeof(Jalderia.Common.GranularRecovery.ExchangeExportParams))]
        ExchangeExportParameters = 1503,
        [JalderiaRuleParameterType(typeof(Boolean))]
        ExchangeExportStopVmOnFinish = 1504,
        [JalderiaRuleParameterType(typeof(TimeSpan))]
        VirtualMachineIdleTimeout = 1505,


        // Storage Export
        [JalderiaRuleParameterType(typeof(Guid))]
        TargetStorage = 1554,
        /// <summary>
        /// TargetCatalog is 1555 by implicit count. DemandedBackupType's explicit 1556 continues
        /// from it without a gap.
        /// </summary>
        [JalderiaRuleParameterType(typeof(Guid))]
        TargetCatalog,



        // Export Storage
        [JalderiaRuleParameterType(typeof(Base.Storage.BackupType))]
        DemandedBackupType = 1556,
        /// <summary>
        /// From here to the end, every member sets its value explicitly, from 1557 through 1676 in
        /// steps of one, so the next unused value is 1677. None of them has an attribute, so no
        /// parameter type, mask or agent application is declared for them.
        /// </summary>
        CheckStorageIntegrity = 1557,
        STORAGE_CONCURENT_STREAMS = 1558,
        PREALLOCATED_VIRTUAL_DISK = 1559,
        /// <summary>
        /// BACKUP_STORAGE (1560) is unrelated to BackupStorage (100), and CreateSnapshotAttempts
        /// (1568) is unrelated to SnapshotCreateAttemptNumber (185).
        /// </summary>
        BACKUP_STORAGE = 1560,
        LIFETIME_RETENTION = 1561,
        EventArchiveRetentionInterval = 1562,
        EventsSuccessRetentionInterval = 1563,
        jalderiaRestoreEmulationRule = 1564,
        jalderiaVolumeBackupEmulationRule = 1565,
        jalderiaBackupEmulationRule = 1566,
        jalderiaTaskEmulationRule = 1567,
        CreateSnapshotAttempts = 1568,
        /// <summary>
        /// EsxConfigurationProtectionRule names a member at 1569 as well as the type used by
        /// EsxConfigurationProtection. Within this enum, the bare name refers to the member
        /// everywhere except inside typeof.
        /// </summary>
        EsxConfigurationProtectionRule = 1569,
        DiskSelection = 1570,
        EsxTransportMode = 1571,
        EsxSimultaneousVmCount = 1572,
        FilterDriverTrackingParameters = 1573,
        DataTransferParameters = 1574,
        VmAgentAssignmentRule = 1575,
        EsxVirtualMachineNameSuffix = 1576,
        DestinationVMAnnotation = 1577,
        DestinationVirtualCustomAttributes = 1578,
        SkipVMDisksRule = 1579,
        EsxVirtualNetworkAgentTransport = 1580,
        EsxSelectedVmToProtect = 1581,
        VmNetworkResourceNames = 1582,
        VirtualMachineResourceName = 1583,
        jalderiaESXVirtualHardwareLocation = 1584,
        jalderiaEsxConfigProtectionRule = 1585,
        jalderiaMachineVolumesProtectionRule = 1586,
        jalderiaEsxTransport = 1587,
        jalderiaEsxScrubbing = 1588,
        jalderiaESXVirtualHardwareLocationName = 1589,
        jalderiaESXBackupLocationSession = 1590,
        IncludeFilesBackup = 1591,
        ExcludeFilesBackup = 1592,
        VirtualMachineLocation = 1593,
        StorageId = 1594,
        CatalogId = 1595,
        SessionId = 1596,
        GranularRecoveryMetaItemSelection = 1597,
        GranularRecoveryExportPath = 1598,
        CLUSTER = 1599,
        ADVANCED_VSS_REQUESTER_LOGS_COLLECTION = 1600,
        /// <summary>
        /// CLUSTER_BACKUP_STRATEGY (1601) and MAINTENANCE_MODE (1608) are separate from
        /// ClusterBackupStrategy (1451) and MaintenanceMode (353).
        /// </summary>
        CLUSTER_BACKUP_STRATEGY = 1601,
        SELECTION = 1602,
        META_ITEM_SELECTION = 1603,
        Installation = 1604,
        LogCollectionFromDateTime = 1605,
        LogCollectionToDateTime = 1606,
        LogCollectionFromMachineId = 1607,
        MAINTENANCE_MODE = 1608,
        MAINTENANCE_STORAGES = 1609,
        VirtualMachineNetworkDisable = 1610,
        BackupVolumes = 1611,
        BackupFiles = 1612,
        ExcludeFiles = 1613,
        SmartIncrement = 1614,
        BackupExchange = 1615,
        BackupHyperV = 1616,
        ExcludedVssWriter = 1617,
        BackupSystemState = 1618,
        UseExchangeReplica = 1619,
        EnableCdp = 1620,
        CftFilesMasks = 1621,
        ExcludeFileGroup = 1622,
        BackupFileGroup = 1623,
        ExcludeMSR = 1624,
        BackupSqlServerRuleSet = 1625,
        BackupSharePointRuleSet = 1626,
        IoBlockRdnElm = 1627,
        RunPreBackupScript = 1628,
        RunPostBackupScript = 1629,
        /// <summary>
        /// The members prefixed JalderiaPolicyRuleType_ run from 1630 to 1651. They are distinct
        /// from unprefixed members with similar names, such as AllowChangeLayout at 155.
        /// </summary>
        JalderiaPolicyRuleType_AllowChangeLayout = 1630,
        JalderiaPolicyRuleType_Exchange2K7DialtoneRule = 1631,
        JalderiaPolicyRuleType_Exchange_RestoreMailboxes = 1632,
        JalderiaPolicyRuleType_Exchange_RestoreToNewLocation = 1633,
        JalderiaPolicyRuleType_MetaInfoSelection = 1634,
        JalderiaPolicyRuleType_Exchange2K7_CreateRecoveryStorageGroup = 1635,
        JalderiaPolicyRuleType_Exchange_UseExistingLogs = 1636,
        JalderiaPolicyRuleType_FSRestoreDestinationType = 1637,
        JalderiaPolicyRuleType_FSSelection = 1638,
        JalderiaPolicyRuleType_HyperV_RestoreToNewLocation = 1639,
        JalderiaPolicyRuleType_HyperV_VirtualMachineName = 1640,
        JalderiaPolicyRuleType_HyperV_Automatic_PowerOn = 1641,
        JalderiaPolicyRuleType_HyperV_RestoreAsCheckpoint = 1642,
        JalderiaPolicyRuleType_HyperV_RegisterInCluster = 1643,
        JalderiaPolicyRuleType_ResizingPreserveSpaceUnallocated = 1644,
        JalderiaPolicyRuleType_ResizingDisable = 1645,
        JalderiaPolicyRuleType_ReplaceFilesOnRestart = 1646,
        JalderiaPolicyRuleType_UseNewDisasterRecovery = 1647,
        JalderiaPolicyRuleType_VolumeSelection = 1648,
        JalderiaPolicyRuleType_SqlServerRestore = 1649,
        JalderiaPolicyRuleType_SharePointRestore = 1650,
        JalderiaPolicyRuleType_TemporaryStorage = 1651,
        ExportSessionDestinationPath = 1652,
        ExportSessionDestinationDiskParams = 1653,
        ExportSessionDestinationStorageOptions = 1654,
        ExportSessionHypervisorType = 1655,
        SourceStorageObjectRef = 1656,
        SourceStorageInfo = 1657,
        SourceCatalogObjectRef = 1658,
        SourceSessionObjectRef = 1659,
        /// <summary>
        /// RetryCount (1660) and RetryInterval (1661) are separate from MaxRetryCount (4) and
        /// RetryDelay (5).
        /// </summary>
        RetryCount = 1660,
        RetryInterval = 1661,
        TaskRecalculationOnSiteAvailableAction = 1662,
        /// <summary>
        /// Undefined is set to 1663 and has no link to Unknown, which is 0.
        /// </summary>
        Undefined = 1663,
        jalderiaBackupLocationCatalog = 1664,
        jalderiaPostRestoreRuleOverwriteExisted = 1665,
        jalderiaBackupLocationStorage = 1666,
        jalderiaBackupLocationTime = 1667,
        StorageArchivingParams = 1668,
        StorageArchivingMode = 1669,
        StorageAttach = 1670,
        RebuildStorageId = 1671,
        PurgeArchivedFilesOnly = 1672,
        StorageMaintenanceMode = 1673,
        FsClusterProtection = 1674,
        MediaAccessGroup = 1675,
        /// <summary>
        /// DeviceAccessGroup closes the list at 1676. C# allows the trailing comma, so a new member
        /// can be appended on the next line without editing this one.
        /// </summary>
        DeviceAccessGroup = 1676,
    }
}
