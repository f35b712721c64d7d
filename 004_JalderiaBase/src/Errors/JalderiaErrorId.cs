/*
 * Gives each error condition the program can report a fixed integer code, grouped into numeric
 * bands by the regions below: general administration and tasks from 1 to 133, storage and catalogs
 * from 2009, replicas from 2500, backup and restore from 3000, ESX from 3500, then transport,
 * settings, mail, database update, SIB storage, licensing, security, core database and
 * notification codes, and library codes from 10001 to 10169. Most members have no value written,
 * so each takes the previous value plus one. Moving, adding or removing such a member therefore
 * renumbers every later member up to the next explicit assignment. Each explicit value lands at or
 * above the running count, so no two members share a code.
 */
using Jalderia.Base;

namespace Jalderia.Base.Errors {
    /// <summary>
    /// With an int base, a cast gives the numbers traced in these comments. C# accepts duplicate
    /// enum values without complaint, so any new explicit value must be checked against the running
    /// count by hand.
    /// </summary>
    public enum JalderiaErrorId : int {

        /// <summary>
        /// Numbering starts at 1, so 0, which is default(JalderiaErrorId), matches no named member and
        /// can be read as "no error id set".
        /// </summary>
        ComputerNotMember = 1,
        /// <summary>
        /// Members 2 through 14 have no written values. For example, PolicyNotFound is 4 and
        /// CannotAddNonLocalAdminServer is 14, so their codes follow from their order here.
        /// </summary>
        AdminServerRoleRequired,
        AdminServerRoleCannotRemoved,
        PolicyNotFound,
        PolicyRuleNotFound,
        StorageNotFound,
        ComputerNotFound,
        CannotRemoveAdminServer,
        PolicyRuleCannotCreateUnassigned,
        PolicyRuleCannotFindPolicyOrRule,
        PolicyComputerCannotFindPolicyOrComputer,
        DirectoryReplicationPolicyInitializationFailed,
        CannotReleaseUpdateLock,
        CannotAddNonLocalAdminServer,
        /// <summary>
        /// The explicit 26 skips from 14, leaving 15 through 25 with no member.
        /// LoggedEventHandlerIsProxy below counts on to 27.
        /// </summary>
        CannotAddInfrastructureMember = 26,

        /// <summary>
        /// Generated when passing to the EventRouting the logged event handler, that overriding the EventLogger.
        /// Do not use a AdminServerProxy as logging event.
        /// </summary>
        LoggedEventHandlerIsProxy,
        /// <summary>
        /// Jumping to 32 leaves 28 through 31 unused. GeneralError then counts on to 33, and the
        /// credential and mail members run to SubmitDisabledPolicyTask at 41.
        /// </summary>
        CredentailsManagerPasswordMustBeSettedForNewCredential = 32,
        GeneralError,
        MailClientParamsNotFound,
        MailClientCredentialsNotFound,
        CredentialsProviderErrorGetCredential,
        CredentailsManagerMultipleCredentialsDetected,
        CredentailsManagerSetCredentialsError,
        CredentailsManagerDeleteCredentialsError,
        CredentialsReplicationPolicyInitializationFailed,
        SubmitDisabledPolicyTask,

        /// <summary>
        /// InvalidComponent takes 42 by counting on. The explicit 43 on the next line continues
        /// exactly from it, so any member inserted above this line without a value would duplicate
        /// 43.
        /// </summary>
        InvalidComponent,
        /// <summary>
        /// From here to UnableOpenDiskStream every value is written out and equals the previous one
        /// plus one. These codes stay the same even if the lines are reordered.
        /// </summary>
        ServiceOperationsPolicyInitializationFailed = 43,
        ProgramDataPathKeyNotFound = 44,
        LocalComponentManagerAlreadyExist = 45,
        CannotCancelTaskOfPolicyType = 46,
        CannotPauseTaskOfPolicyType = 47,
        AdminServerNotFound = 48,
        ComponentInitializaionFailed = 49,
        InvalidTaskStatePassage = 50,
        CannotSubmitTaskAlreadyRunning = 51,
        CannotFindTask = 52,
        CannotGetTaskFactory = 53,
        CannotCreateTaskActivity = 54,
        HelpDeskTagExists = 55,
        SubmitNeverRunPolicyTask = 56,
        CannotSubmitTaskComputersNotFound = 57,
        CannotGetAdsCredentials = 58,
        IncorrectAdsCredentials = 59,
        AuthenticationError = 60,
        EmptyDomainNameOrForestName = 61,
        CannotGetDomain = 62,
        TaskAgentIsOffline = 63,
        ServerNameOrIpOrPortNotValidFormat = 64,
        RemoteConnectionFail = 65,
        ServerNotAnswer = 66,
        CannotGetlogs = 67,
        CannotGetAccessToComputer = 68,
        CannotExecutePolicyApplicationInUse = 69,
        CannotExecutePolicyBackupStorageInUse = 70,
        ComponentNotConfigured = 71,
        UnexpectedProcessTermination = 72,
        AgentInternalError = 73,
        AgentVimSdkError = 74,
        UnableOpenDiskStream = 75,
        /// <summary>
        /// After the explicit run ends at UnableOpenDiskStream = 75, counting resumes here at 76.
        /// It runs through CredentialEmtyHostDontAllowed = 115 and DifferentSessionIdInSelection =
        /// 129.
        /// </summary>
        ComputerNotConfiguredToRun,
        AgentNotConfiguredToRun,
        InstallationServiceChangeStateError,
        ErrorWritingFileStream,
        AgentVimSdkLayoutCompareError,
        AgentVimSdkLayoutCheckError,
        InvalidCharactersInPath,
        InvalidRuleParametersType,
        NetworkTransmitError,
        AuthenticationTypeNotSupportedError,
        InvalidLoginOrPassword,
        DomainCouldNotBeContactedAuthentificationError,
        ForestCouldNotBeContactedAuthentificationError,
        DomainCouldNotBeContactedError,
        ForestNotFound,
        ForestCouldNotBeContacted,
        DomainCouldNotBeFound,
        CorrectProcessShutdown,
        WMIAuthenticationError,
        WMIServiceError,
        CouldNotResolveHostName,
        ActiveAdminServerRequired,
        AuthenticationSessionError,
        CannotCreateObjectInstance,
        AuthenticationSessionErrorWithUserLogin,
        HostNameIsInvalidIpAddress,
        HostNameIsGreaterThen255,
        CannotSubmitTaskOnComputerWithState,
        LaunchBackupErrorHostWrapper,
        NfsServiceConnectionFailure,
        CannotSumbitTaskComputerOnMaintenance,
        TempStorageNotFound,
        LocalStorageNotFound,
        CannotGetCredentialsComputerNotInitialized,
        IncorrectJalderiaCredentials,
        PrerequisitesNotReady,
        ComputerRoleMismatch,
        ComputerRoleMismatchForComponent,
        CredentialEmptyHostAllowed,
        CredentialEmtyHostDontAllowed,
        ErrorReadingFileStream,
        ErrorSetCredentialOnAdministrationServer,
        ArchivingRuleNotFound,
        OffsiteReplicationEndpointNotFound,
        RetrievingRuleNotFound,
        RuleInvalidTypeParameter,
        DuplicateRuleError,
        RuleEmptyValue,
        MandatoryRuleNotSet,
        InvalidVmLocationHostName,
        InvalidVmLocationResPool,
        InvalidVmLocationFolderPath,
        RuleInvalidParametrValue,
        DifferentSessionIdInSelection,
        JobPolicyRestrictionOnlySingleStaticallyLinkedComputerIsAllowed,
        RemoteOperationTimeout,
        EndpointHasLinkedPolicies,
        /// <summary>
        /// EndpointHasLinkedStorages gets 133, the highest code in the first band. The next written
        /// value is 2009, so 134 through 2008 are unused.
        /// </summary>
        EndpointHasLinkedStorages,

        #region Storage Exceptions block
        /// <summary>
        /// The storage band starts at 2009, so 2000 through 2008 hold no member. The members below
        /// count on one by one, e.g. DataSessionNotFound = 2010 and DataStreamNotFound = 2017.
        /// </summary>
        StorageNotLinked = 2009,
        DataSessionNotFound,
        DataItemParentNotFound,
        DataItemNotFound,
        DataItemCompleted,
        DataSessionCompleted,
        DataStreamCompleted,
        DataStreamParentNotFound,
        DataStreamNotFound,
        StorageMediumNotConfigured,
        StorageMediumInvalidConfiguration,
        DataItemForDataStreamNotFound,
        DataSessionForDataStreamNotFound,
        DataSessionHasIncompletedItems,
        DataItemHasIncompletedStreams,
        DataCatalogNotFound,
        StorageMediumMultipleClassFoundByAttribute,
        StorageMediumClassNotFoundByAttribute,
        DataStreamParentForBackupTypeNotFound,
        StorageAddonNotRegistered,
        StorageAddonRegisterNullType,
        StorageAddonRegisterProxy,
        StorageAddonAlreadyRegistered,
        StorageAddonTypenameNotFound,
        StorageMediumDoesNotAllowIncompleteSession,
        StorageMediumDoesNotAllowSiblingSteams,
        StorageMediumDoesNotAllowSessionChildStreams,
        DataSessionIsMaintained,
        DataItemIsMaintained,
        DataStreamIsMaintained,
        ArchiveStorageNotFound,
        CannotAquireCatalogReaderLock,
        CannotAquireCatalogWriterLock,
        /// <summary>
        /// StorageDatabaseConnectionFailed is 2042. Blank lines do not affect numbering, so
        /// ImportStorageIncompleteInfo below is 2043.
        /// </summary>
        StorageDatabaseConnectionFailed,

        ImportStorageIncompleteInfo,
        ImportStorageWrongComputerId,
        ImportStorageAlreadyExists,
        ImportStorageNoStorages,
        ImportStorageMoreThenOneStorages,
        TooManySessions,
        InvalidDestinationResource,
        InvalidResourcePath,
        DestinationResourceNotAvailable,
        InvalidPort,
        InsufficientRights,
        AddressBuilderCommonError,
        CredentialNotSet,
        InvalidCredential,
        InitializeStorageError,
        CreateStorageError,
        SessionContainsUnmergableElements,
        ImportStorageNotEncrypted,

        /// <summary>
        /// StorageIsNotInitialized is 2061, one past ImportStorageNotEncrypted at 2060.
        /// </summary>
        StorageIsNotInitialized,

        NoClompletedSessionCatalogId,
        SessionIdNotFoundInCatalogId,
        SessionIsIncompleted,
        ErrorCheckVolume,
        InvalidCredentialsOrNetworkFolderAlreadyMapped,

        SessionDataDeleteIOError,

        /// <summary>
        /// This disk and device run goes from NotSupportedFileSystem = 2068 to DiskIsDynamic =
        /// 2090. Only nine more members fit before the count would reach ArchiveChainError's
        /// explicit 2100.
        /// </summary>
        NotSupportedFileSystem,
        DiskNotFound,
        NoActiveDisks,
        NotConnectedDisk,
        InvalidDriveFormat,
        DeviceNotEmpty,
        DeviceNotReady,
        TooManyPartitions,
        RemovableDiskEventHandlerIsProxy,
        RemovableMediaEventListenerInitializationFailed,
        DeviceNotFound,
        SessionDataUnavaliable,
        SessionIdNotFoundInRotatingMediaDb,
        NotConnectedActiveDisk,
        ActiveDiskCanotBeReadonly,
        ActiveDiskIsReadonly,
        DiskNotFormatted,
        DeviceNotFoundDetailed,
        DeviceHandleError,
        DeviceIdentificationError,
        DiskIsReadonly,
        WrongPathToDisk,
        DiskIsDynamic,

        /// <summary>
        /// The value restarts at 2100, leaving 2091 to 2099 unused. ErrorProcessingCatalog and
        /// ErrorProcessingStorage follow as 2101 and 2102.
        /// </summary>
        ArchiveChainError = 2100,
        ErrorProcessingCatalog,
        ErrorProcessingStorage,

        StorageCatalogMetadataReadError,
        StorageCatalogSessionMetadataReadError,
        StorageCatalogSessionItemMetadataReadError,
        StorageCatalogSessionItemStreamMetadataReadError,
        CryptographicCredentialFileReadingError,
        CryptographicCredentialFileNotFound,
        CannotFindCredentialsForEncrypt,
        CheckConsistencyFailed,
        UnknownEncryptionPasswordCredentialHost,
        MetadataInVolumeItemNotFound,

        StorageStateDisableReadWriteOperation,

        /// <summary>
        /// ErrorProcessingStorageInventory is 2114, the last code before the jump below.
        /// </summary>
        ErrorProcessingStorageInventory,

        /// <summary>
        /// The explicit 2213 leaves 2115 through 2212 unused. CannotCreateTempStorage and
        /// AllowedStorageTypes follow as 2214 and 2215.
        /// </summary>
        StorageAlreadyExist = 2213,

        CannotCreateTempStorage,
        AllowedStorageTypes,

        #endregion Storage Exceptions block


        /// <summary>
        /// TicketTimeOut's 2216 is exactly one past AllowedStorageTypes. A member added at the end
        /// of the storage region would take 2216 as well.
        /// </summary>
        TicketTimeOut = 2216,
        ElementMetadataDifferentAtDatabaseAndMedium,
        ElementMetadataAbsentOrIncorrectAtMeduim,
        ElementMetadataErrorReadingAtMeduim,
        ElementNotFoundAtDatabase,
        StreamContainerDoesNotExistAtMeduim,
        SessionDataCheckError,
        ErrorCheckStream,
        ErrorCheckDedupBlocksForStream,
        /// <summary>
        /// StorageStateRebuild is 2225. The parent-session members below run from 2226 to 2228.
        /// </summary>
        StorageStateRebuild,

        ParentSessionAtArchiveNotExists,
        ParentSessionAtArchiveNotValid,
        ParentSessionNotArchived,

        RetainedSessionsAtInconsistanceState,
        ArchivingSessionAtInconsistanceState,

        CannotArchiveIncompleteSession,

        ArchiveCatalogNotFound,
        ArchiveStorageComputerNotFound,
        ArchiveSessionStateIsInvalidAtArchiveCatalog,

        SibStorageComputerNotFound,

        CatalogLockedByEnotherTask,

        DataCatalogUnprocessedState,

        StorageDecryptionPassphraseIsNotCorrect,
        StorageMediumMetadataReadError,
        StorageMeduimMetadataReadCastError,
        ErrorSetStorageState,
        /// <summary>
        /// RemoveStorageError is 2242. The folder, parent-chain and structure checks below run from
        /// SessionFolderNotEqualsDataId = 2243 to StorageStructureMismatch = 2252.
        /// </summary>
        RemoveStorageError,

        SessionFolderNotEqualsDataId,
        ItemFolderNotEqualsDataId,
        StreamFolderNotEqualsDataId,
        ItemNotValidParentId,
        StreamNotValidParentId,
        ItemParentChainCorrupt,
        StreamParentChainCorrupt,
        SessionLostItems,
        ItemLostStreams,
        StorageStructureMismatch,

        IncompatibleVersionOfSession,
        IncompatibleVersionOfCatalog,
        InvalidStorageConnectionProperties,
        InvalidNetworkCredentialsPath,
        BadCRCBlocksFound,
        MaintenanceFailed,
        CatalogStateRebuild,
        CannotMountDisk,
        ElementNotFoundAtMedium,
        StorageDatabaseBadFormat,
        CannotMountStorage,
        /// <summary>
        /// IncompatibleVersionOfStorage is 2264, so 2265 through 2269 are free before the explicit
        /// 2270 below.
        /// </summary>
        IncompatibleVersionOfStorage,
        StorageAlreadyCaptured = 2270,
        /// <summary>
        /// StoragesAreNotSimilar counts on to 2271. Because TestDebugException is set to 2273, the
        /// value 2272 has no member.
        /// </summary>
        StoragesAreNotSimilar,
        TestDebugException = 2273,

        /// <summary>
        /// SystemWriterExcludedFromSystemProtection counts on to 2274, the last code before the
        /// replica band at 2500.
        /// </summary>
        SystemWriterExcludedFromSystemProtection,

        #region Vmware Replica Exceptions Block

        /// <summary>
        /// The replica codes run from 2500 here to UnableUpdateCatalogMetadata = 2511.
        /// </summary>
        UnableFindVmConfiguredDataItem = 2500,
        ReplicaNotFound,
        CatalogVmNotFound,
        SessionSnapshotNotFound,
        UnableFailoverTestReplica,
        UnableDeleteCatalogTestFailover,
        UnableDeleteSessionTestFailover,
        UnableToCreateVM,
        ReplicaNotFoundByUuid,
        ReplicaOrphaned,
        IncorrectReplicaSnapshotConfiguration,
        UnableUpdateCatalogMetadata,

        #endregion


        #region Backup Processing Exceptions block
        /// <summary>
        /// The backup processing band starts at 3000. The three Vss members below are 3005, 3006
        /// and 3007.
        /// </summary>
        EnumerateDisksError = 3000,
        EnumeratePartitionsError,
        InvalidBackupItemName,
        PatApplicationIsBusy,
        RuleCannotBeAppliedToPolicy,
        VssError,
        VssErrorWithErrorDetails,
        VssErrorWithErrorDetailsComMessage,

        CannotChangeDiskLayout,
        CannotRecoverSystemVolume,

        PluginNotRegistered,
        CannotFindPlugin,
        DestinationDiskSmallerThenSource,
        DestinationDiskHasDifferentLayout,
        DestinationDiskNotFound,
        DestinationDisksCountNotEnough,
        DestinationDiskHasData,
        DestinationDiskContainvalleLin,
        CannotFindVolumeItemsInSession,
        /// <summary>
        /// CannotRestoreLvmLdm is 3019. Blank lines between groups do not break the count, so
        /// InvalidSessionComponent is 3020.
        /// </summary>
        CannotRestoreLvmLdm,

        InvalidSessionComponent,
        InvalidPluginType,
        CannotFindPhysicalDisks,
        CannotFindRecoveryScheme,
        CannotFindRootItem,
        SinglePartitionRestoreTargetNotUnallocated,
        VssSnapshotWasDeleted,
        CannotRestoreToOfflineDisk,
        CannotRestoreTooManyPrimaryPartitions,
        CannotRestoreApplyFixups,
        CannotRestoreOffsetOutOfMbrMapped,
        CannotRestoreSizeOutOfMbrMapped,
        CannotRestoreNotEnoughSpaceToNewPartition,
        CannotRestoreSinglePartitionTooManySelectedPartitions,

        /// <summary>
        /// CannotBackupVolumesUnderBitLocker is 3034. The two later BitLocker variants are 3038 and
        /// 3039.
        /// </summary>
        CannotBackupVolumesUnderBitLocker,

        CannotUploadFileToAmazonS3,

        VssErrorServiceDisabled,

        AgentVimSdkErrorNotConnected,

        CannotBackupVolumesUnderBitlockerWithoutVss,
        CannotBackupVolumesUnderBitlockerNotEnoughSpaceForVss,

        /// <summary>
        /// The Exch2k10App members and ThereIsNotEnoughSpaceOnTheDisk together run from 3040 to
        /// 3051.
        /// </summary>
        Exch2k10AppNonOfDatabasesCanBeBackedUp,
        Exch2k10AppDatabaseRestoreFailed,
        Exch2k10AppUnableToMountRdb,
        ThereIsNotEnoughSpaceOnTheDisk,
        Exch2k10AppDatabaseIsBusy,
        Exch2k10AppDatabaseIsDismounted,
        Exch2k10AppDatabaseCircularLoggingIsEnabled,
        Exch2k10AppDatabaseNoFullBackup,
        Exch2k10AppDatabaseCircularLoggingWhenLastFull,
        Exch2k10AppDatabaseNoBackups,
        Exch2k10AppDatabaseNoLatestBackup,
        Exch2k10AppUnableToBackupDbBadWriterStatus,
        UnableToLockVolume,
        UnableToLockVolumeBecauseItLocked,

        /// <summary>
        /// BitlockerVolumeIsLocked is 3054. TargetDiskContainActiveSystem is written as 3056, so
        /// 3055 is unused.
        /// </summary>
        BitlockerVolumeIsLocked,
        TargetDiskContainActiveSystem = 3056,
        SectorSizesAreNotEquals,
        PhysicalDiskHasNoVolumesForRestore,
        DiskHasAPMLayout,
        TargetVolumeContainvalleLin,
        TargeDiskCannotBeUsedForRestore,
        DiskHasntExtendedPartition,
        CopyingDataToFreeSpace,
        TargetDiskStateHasDifferentLayout,
        CannotFindAnOurTargetDiskForSourceDisk,
        InteroperationErrorCodeIsNotSucceded,
        TargetDiskSmallerThanSource,
        NoUnallocatedDisksInSystem,
        TargetUnallocatedPartitionSmall,
        DataGreatherThanUnallocated,
        CannotRestoreToDynamicLDMUnallocatedSpace,
        VolumeSizeTooSmall,
        /// <summary>
        /// DiskSizeIsSmallerThanData is 3073, the last backup code. The ESX region below restarts
        /// at 3500.
        /// </summary>
        DiskSizeIsSmallerThanData,


        #region <<Esx machine exception block>>

        NotValidLoginOrPassError = 3500,
        ServerNameNotValidError,
        ServerNotRegistered,
        UnexpectedBackupAgentPropertiesType,

        /// <summary>
        /// The ten EsxVimSdkOpenPluginIo members take 3504 through 3513. The layout members follow
        /// at 3514 and 3515.
        /// </summary>
        EsxVimSdkOpenPluginIoVddk,
        EsxVimSdkOpenPluginIoServerDisk,
        EsxVimSdkOpenPluginIoDestDisk,
        EsxVimSdkOpenPluginIoPrevDisk,
        EsxVimSdkOpenPluginIoVmConfig,
        EsxVimSdkOpenPluginIoIndex,
        EsxVimSdkOpenPluginIoPrevIndex,
        EsxVimSdkOpenPluginIoLvIndex,
        EsxVimSdkOpenPluginIoLvPrevIndex,
        EsxVimSdkOpenPluginIoSrcDisk,

        EsxVimSdkCopyLayout,
        EsxVimSdkCompareLayout,

        EsxVimSdkCreateDiskContainerSrc,
        EsxVimSdkCreateDiskContainerDest,
        EsxVimSdkCreateDiskContainerLvmSrc,
        EsxVimSdkCreateDiskContainerLvmDest,
        EsxVimSdkGetLogicalVolumeInfo,
        EsxVimSdkCreateCbtBitmap,
        EsxVimSdkCreateCbtBitmapLvm,
        EsxVimSdkBackupVolume,
        EsxVimSdkRestoreLogicalVolume,
        EsxVimSdkRestoreVolume,
        /// <summary>
        /// EsxVimSdkBackupLogicalVolume is 3526.
        /// </summary>
        EsxVimSdkBackupLogicalVolume,

        EsxVimSdkGetPartitionLvmSrc,
        EsxVimSdkGetPartitionLvmDest,
        EsxVimSdkGetPartitionSrc,
        EsxVimSdkGetPartitionDest,
        EsxVimSdkGetPartitionInfoEx,
        EsxVimSdkGetPartitionInfoLvm,
        EsxVimSdkGetPartitionVolumeInfo,
        EsxVimSdkGetPartitionVolumeInfoLvm,

        EsxVimSdkGetDiskSrc,
        EsxVimSdkGetDiskDest,

        EsxVimSdkGetLogicalDiskSrc,
        EsxVimSdkGetLogicalDiskLvmSrc,
        EsxVimSdkGetLogicalDiskLvmDest,
        EsxVimSdkGetLogicalDiskInfo,
        EsxVimSdkGetLogicalDiskInfoLvm,

        EsxVimSdkFixupBootstat,

        EsxVimSdkGetLogicalDiskCount,
        EsxVimSdkGetLogicalDiskCountLvmSrc,
        EsxVimSdkGetLogicalDiskCountLvmDest,
        EsxVimSdkGetPartitionCount,
        EsxVimSdkGetPartitionCountLvmSrc,
        EsxVimSdkGetPartitionCountLvmDest,

        EsxVimSdkFixupMove,

        EsxVimSdkGetDiskLayoutInfo,

        EsxVimSdkDiskHasSystem,

        EsxVimSdkAlignPartitionToGeometry,
        EsxVimSdkGetPartitionAlignStatus,
        EsxVimSdkGetDiskAlignStatus,

        EsxVimSdkWriteConfig,
        EsxVimSdkReadConfig,
        EsxVimSdkReadNvram,

        EsxVimSdkLogicalDestinationDiskNotEqual,
        /// <summary>
        /// EsxVimSdkLogicalDestinationDiskPartitionNotEqual is 3559. A region end does not reset
        /// the count, so UnableToFindDiskOnVM below is 3560.
        /// </summary>
        EsxVimSdkLogicalDestinationDiskPartitionNotEqual,

        #endregion

        ///Agent-Vm-findVmByUI
        UnableToFindDiskOnVM,
        UnexpectedDiskAligmentStatus,
        UnexpectedDiskPartitionAligmentStatus,
        UnableToFindVmByUid,
        UnableToFindVmByUidUnexpectedUid,
        /// <summary>
        /// UnableToFindVmByUidMachineRenamed is 3565. CbtFailedAndNeedsReset and UnableComputeCbt
        /// follow as 3566 and 3567.
        /// </summary>
        UnableToFindVmByUidMachineRenamed,

        CbtFailedAndNeedsReset,
        UnableComputeCbt,
        #endregion

        #region <Transport>

        /// <summary>
        /// The written 3568 is exactly one past UnableComputeCbt. A member added just above this
        /// line would share the value 3568.
        /// </summary>
        CoundNotConnectUsingProtocol = 3568,
        WriteErrorOccured,
        HostIsNotAccessible,
        BackupIsRunning,
        UnableToFindObject,
        UnableCreateCatalogTimeout,
        UnableUpdateCatalogTimeout,
        UnableDeleteCatalogTimeout,
        UnableCreateSessionTimeout,
        /// <summary>
        /// UnableDeleteSessionTimeout is 3577, the last transport code. The settings band then
        /// jumps to 4000.
        /// </summary>
        UnableDeleteSessionTimeout,

        #endregion


        #region Settings Exceptioins block
        /// <summary>
        /// The settings codes are 4000 through 4003. The mail band starts at 4101, leaving 4100
        /// unused.
        /// </summary>
        SettingsKeyNotFound = 4000,
        SettingsKeyWrongName,
        SettingsKeyValueWrongName,
        SettingsKeyValueTypeUnsupported,
        #endregion Settings Exceptioins block

        #region Mail Exceptions Block
        /// <summary>
        /// The mail codes run from 4101 to SmtpServerNotSupportSsl = 4109.
        /// </summary>
        MailResolveServerError = 4101,
        MailServerConnectionError,
        MailSyntaxError,
        MailBadCommandSequence,
        MailCommonError,
        MailFailedRecipients,
        MailAuthorizationError,
        SmtpServerNeedsSupportSsl,
        SmtpServerNotSupportSsl,
        #endregion // Mail Exceptions Block

        #region Database Update routine
        /// <summary>
        /// The database update codes are 4201 through 4205.
        /// </summary>
        DBUpdateNotNullWithoutDefault = 4201,
        IncompatibleDatabaseScheme,
        ErrorsInDbUpgradeReport,
        ErrorsAndWarningsInDbUpgradeReport,
        WarningsInDbUpgradeReport,
        #endregion Database Update routine

        /// <summary>
        /// MetaItemsPathNotNullOrEmpty is 4251, and CannotExecuteSubTaskBackupCatalogInUse counts
        /// on to 4252.
        /// </summary>
        MetaItemsPathNotNullOrEmpty = 4251,

        CannotExecuteSubTaskBackupCatalogInUse,


        #region Sib Storage Operations

        /// <summary>
        /// The SIB storage codes run from 4301 to SibStorageContainerCorrupted = 4309.
        /// </summary>
        SibStorageIsNotInitialized = 4301,
        SibStorageNotContainsBlocks,
        SibStorageIsNotInitializedGeneralError,
        SibStorageIsNotInitializedNoFileExists,
        SibStorageIsNotInitializedFileExists,
        SibStorageIsNotInitializedIndexAlreadyUsed,
        SibStorageIsNotInitializedRemoteHostNotAvailable,
        SibStorageIsNotInitializedBadCredentials,
        SibStorageContainerCorrupted,

        #endregion


        #region License Operations

        /// <summary>
        /// The license codes run from 4351 across the blank lines. For example,
        /// InvalidActivationKey is 4357, SibStorageMaximumSizeLimitAchived is 4359 and
        /// InvalidHttpResponse is 4368.
        /// </summary>
        TaskLicenseValidationFailed = 4351,
        LicenseValidationFailed,
        LicenseIsCorrupted,
        LicenseIsExpired,
        LicenseCannotBeEnforced,
        LicenseInstancesCountExceeded,

        InvalidActivationKey,
        ActivationKeyAlreadyImported,
        SibStorageMaximumSizeLimitAchived,

        BoAuthorizationError,
        NumberOfActivationsExceeded,
        InvalidLicenseFile,
        NonAuthorizedLicenseModification,
        LicenseAlreadyRegistered,
        UnknownBoErrorOccured,
        InvalidLicenseStream,
        NoBoServerAccessForOnlineActivation,
        InvalidHttpResponse,

        LicenseNotSupportCurrentPlatform,
        LicensePaymentIsNotCompleted,
        LicenseNotSupportCurrentBackupStrategy,
        LicenseNotSupportStorageType,
        LicensePaymentDelayType,

        InvalidLicenseSetXmlContent,
        /// <summary>
        /// OperationIsNotLicensedForCondition is 4375, the last license code.
        /// </summary>
        OperationIsNotLicensedForCondition,

        #endregion


        #region JALDERIA Security Operations

        /// <summary>
        /// The security codes run from AccessDenied = 4451 to FailedOnOrganizationalUnitCreation =
        /// 4492.
        /// </summary>
        AccessDenied = 4451,
        CannotValidateWithUserPrincipal,
        CheckPermissionFail,
        WrongAuthorityType,
        RoleNotCreated,
        CredPasswordValidationFail,
        GroupDoesntExist,
        UserDoesntExist,
        RoleDoesntExist,
        CannotRunOnMono,
        CannotGetLocalDomain,
        NoAuthType,
        UserOperationError,
        GroupOperationError,
        GroupMemberOperationError,
        AuthorityServerIsExpected,
        ServerReportedUnknownError,
        NotJalderiaPrincipalIdentity,
        SecureChannelGoesWrong,
        NoResponeFromServer,
        NoPublicKeyFound,
        InvalidClientRequiest,
        ServerRequiresSecureConnection,
        CannotReadParametersFromMessageHeader,
        CannotWriteParametersToMessageHeader,
        InvalidServerResponse,
        AuthenticationFailedEmptyPassword,
        AuthenticationFailedEmptyUserName,
        AuthenticationFailedInvalidAuthenticationServerResponse,
        SystemReservedCredentialName,
        EmptyAccountName,
        EmptyGroupName,
        EmptyPassword,
        ConfigSecuritySectionNotFound,
        WrongSymbolsInGroupName,
        PasswordShouldMeetRequirements,
        DomainShouldBeSetOnlyOnce,
        CannotValidateAccountWithoutConnection,
        GroupAlreadyExists,
        NotAllRolesWhereUpdated,
        WrongSymbolsInAccountName,
        FailedOnOrganizationalUnitCreation,

        #endregion

        #region JALDERIA Core database

        /// <summary>
        /// The core database codes are 5000 and 5001.
        /// </summary>
        CatalogLocked = 5000,
        CatalogLockedExclusively,
        #endregion


        #region NotificationCollector

        /// <summary>
        /// The notification codes sit in three explicitly started groups: 5200 and 5201, then 5300
        /// to 5302, then SessionNotStart alone at 5400.
        /// </summary>
        NotificationCollectorNotConfigured = 5200,
        NotificationCollectorInvalidConfiguration,

        IncorrectArgumentsToCreateEventLog = 5300,
        ErrorGettingCredentialForSmtpCollector,
        ErrorGettingCredentialForWinLogCollector,

        SessionNotStart = 5400,

        #endregion



        #region vslib errors

        /// <summary>
        ///    VSError - обработаны ошибки в слое ВС
        /// </summary>
        UnknownSubsystemGeneric = 10001,
        /// <summary>
        /// UfsdGeneric counts on from 10001 to 10002. The generic subsystem codes end at
        /// SocketGeneric = 10008.
        /// </summary>
        UfsdGeneric,
        Win32Generic,
        LinuxGeneric,
        ImagemgmGeneric,
        ZlibGeneric,
        VixGeneric,
        SocketGeneric,
        /// <summary>
        /// The Vim codes restart at 10101 and count on through VimTimeoutExpired = 10140.
        /// </summary>
        VimUnknown = 10101,
        VimBadParameters,
        VimOutOfMemory,
        VimNotImplemented,
        VimOpenCreateFile,
        VimDeleteFile,
        VimCloseFile,
        VimReadFile,
        VimWriteFile,
        VimFlushFile,
        VimGetFileSize,
        VimSetFileSize,
        VimGetFileTimes,
        VimNoFileExists,
        VimFileExists,
        VimCreateDirectory,
        VimUnknownFs,
        VimNoFsIntegrity,
        VimBadFileName,
        VimBadFileNameLength,
        VimWriteProtected,
        VimNoFreeSpace,
        VimCancelled,
        VimNeedReplay,
        VimVolumesIncompatible,
        VimEncryption,
        VimBadVirtualDisk,
        VimOpenParentVirtualDisk,
        VimEndOfFile,
        VimUnknownVirtualDiskFormat,
        VimCompression,
        VimSocketPollhup,
        VimSocketPollerr,
        VimSocketPollnval,
        VimSocketTimeout,
        VimUnableConnectToHost,
        VimFileIsUsed,
        VimErrorAccessRightFile,
        VimUnknownError,
        VimTimeoutExpired,
        #endregion,
        /// <summary>
        /// The explicit 10141 is one past VimTimeoutExpired. Every member from here down carries a
        /// written value, ending at CommonServerSecurePasswordEmpty = 10169. A member added above
        /// this line without a value would duplicate 10141.
        /// </summary>
        ImpersonationFailed = 10141,
        LogonUserFailed = 10142,
        AccountPermissionCheckFailed = 10143,
        AmbiguousAccountDomain = 10144,
        ComponentManagerNotConnected = 10145,
        TokenServiceNoConfiguredServers = 10146,
        ApiSecurityProtocolInvalidSecureInformation = 10147,
        SmAgentAddressUpdatePermissionDenied = 10148,
        LocalComputerIdNotFound = 10149,
        JALDERIA_00049 = 10150,
        OrgUnitCreationFailed = 10151,
        GroupNotFoundAndNotCreated = 10152,
        NotAllGroupsConfigured = 10153,
        DataVersionStorageIncompatible = 10154,
        DataVersionCatalogIncompatible = 10155,
        DataVersionSessionIncompatible = 10156,
        AccessDeniedIncorrectTransactionState = 10157,
        AccessDeniedNoPermissionToken = 10158,
        AccessDeniedBlocked = 10159,
        AccessDeniedCannotProcessMessage = 10160,
        CommonTokenIsNull = 10161,
        CommonServerConnectionNotSecure = 10162,
        CommonServerInvalidTransaction = 10163,
        CommonServerSecureUserNameEmpty = 10164,
        HandshakeFailed = 10165,
        EncryptionMissingServerKey = 10166,
        AuthenticationFailed = 10167,
        SecureMessageProcessingFailed = 10168,
        /// <summary>
        /// At 10169, this is the highest code in the enum.
        /// </summary>
        CommonServerSecurePasswordEmpty = 10169,
    }

}
