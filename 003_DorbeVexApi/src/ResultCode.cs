namespace DorbeVex.Api
{
  using System.Runtime.InteropServices;
  using System;
  #region Public Enumerations
  /// <summary>
  /// Result codes of client API operations
  /// </summary>
  [ComVisible(true)]
  public enum ResultCode
  {
    /// <summary>
    /// Success, no error occurred
    /// </summary>
    Success = 0,

    /// <summary>
    /// User is not authenticated on server.
    /// </summary>
    UserNotAuthenticated,

    /// <summary>
    /// Operation was aborted by user
    /// </summary>
    UserCancelled,

    /// <summary>
    /// An unexpected error occurred, check if all parameters are correct and repeat the method call
    /// </summary>
    UnexpectedError,

    /// <summary>
    /// Invalid input parameters
    /// </summary>
    InvalidInputParameters,

    /// <summary>
    /// Unknown response from server
    /// </summary>
    UnknownServerResponse,

    /// <summary>
    /// VALSAFEN UploadAgent not found
    /// </summary>
    VALSAFENUploadagentNotFound = 1005,

    /// <summary>
    /// ErrorCode not found
    /// </summary>
    ErrorCodeNotFound = 1007,

    /// <summary>
    /// Backup Set is being used by another service
    /// </summary>
    BackupSetFileIsBusy,

    /// <summary>
    /// Folder does not exist
    /// </summary>
    FolderNotExist,

    /// <summary>
    /// File does not exist
    /// </summary>
    FileNotExist,

    /// <summary>
    /// File access denied
    /// </summary>
    FileAccessDenied,

    /// <summary>
    /// Folder access denied
    /// </summary>
    FolderAccessDenied,

    /// <summary>
    /// No backups were performed
    /// </summary>
    NoBackupsWerePerformed,

    /// <summary>
    /// Configuration error
    /// </summary>
    ConfigurationError,

    /// <summary>
    /// Unable to create user schedule
    /// </summary>
    UnableCreateSchedule,
    
    /// <summary>
    /// User schedule does not exist
    /// </summary>
    ScheduleNotExist,

    /// <summary>
    /// Specified schedule is not supported
    /// </summary>
    ScheduleNotSupported,

    /// <summary>
    /// Errors occurred during last refreshing
    /// </summary>
    RefreshRecoveryDataNeverSuccessfulFinished,

    /// <summary>
    /// Access To Account Was Disabled By Administrator
    /// </summary>
    AccountDisabled = 1019,

    /// <summary>
    /// Account Was Expired
    /// </summary>
    AccountExpired,

    /// <summary>
    /// Wrong Login Or Password
    /// </summary>
    WrongLoginOrPassword,

    /// <summary>
    /// No Internet Connection
    /// </summary>
    NoInternetConnection,

    /// <summary>
    /// Login was patched by Login Patcher
    /// </summary>
    LoginPatch,

    /// <summary>
    /// Login was patched by Must Login Service
    /// </summary>
    LoginPatchMust,

    /// <summary>
    /// Server failure. When logging in. Please contact technical support.
    /// </summary>
    LoginServerError,

    /// <summary>
    /// Access To Account Was Disabled Automatically
    /// </summary>
    AccountInactive,

    /// <summary>
    /// Access To Account Was Locked Due To Max Number Of Backup Failures Per Day Exceed
    /// </summary>
    AccountLocked,

    /// <summary>
    /// Access To Account Was Suspended By Administrator
    /// </summary>
    AccountSuspended,

    /// <summary>
    /// Failed to create free trial account.
    /// </summary>
    CreateAccount_Failure = 1100,

    /// <summary>
    /// Invalid input parameters.
    /// </summary>
    CreateAccount_InvalidInputParameters,

    /// <summary>
    /// Invalid SOAP credentials.
    /// </summary>
    CreateAccount_InvalidSoapCredentials,

    /// <summary>
    /// License Key is empty.
    /// </summary>
    CreateAccount_LicenseKeyIsEmpty,

    /// <summary>
    /// Trial backup plan not found.
    /// </summary>
    CreateAccount_NoTrialBackupPlanFound,

    /// <summary>
    /// Unable to check if backup plan id is an trial plan.
    /// </summary>
    CreateAccount_UnableToCheckIsTrialBackupPlan,

    /// <summary>
    /// Unable to get backup plan by payment plan id.
    /// </summary>
    CreateAccount_UnableToGetBackupPlanByPaymentPlanID,

    /// <summary>
    /// Failed to get backup plan by payment plan id.
    /// </summary>
    CreateAccount_GetBackupPlanByPaymentPlanIDFailed,

    /// <summary>
    /// Unable to get client by client id.
    /// </summary>
    CreateAccount_UnableToGetClientByClientID,

    /// <summary>
    /// Failed to get client by client id.
    /// </summary>
    CreateAccount_GetClientByClientIDFailed,

    /// <summary>
    /// Failed to get backup plans.
    /// </summary>
    CreateAccount_GetBackupPlansFailed,

    /// <summary>
    /// Unable to get backup plans.
    /// </summary>
    CreateAccount_UnableToGetBackupPlans,

    /// <summary>
    /// Unable to check if InfiniScale user name exists.
    /// </summary>
    CreateAccount_UnableToCheckIsInfiniScaleUserNameFound,

    /// <summary>
    /// User name is already taken.
    /// </summary>
    CreateAccount_UserNameAlreadyTaken,

    /// <summary>
    /// Backup server id not found.
    /// </summary>
    CreateAccount_BackupServerIDNotFound,

    /// <summary>
    /// Unable to get backup server id.
    /// </summary>
    CreateAccount_UnableToGetBackupServerID,

    /// <summary>
    /// Unable to create account.
    /// </summary>
    CreateAccount_UnableToCreateAccount,

    /// <summary>
    /// Failed to create account.
    /// </summary>
    CreateAccount_CreateAccountFailed,

    /// <summary>
    /// Unable to get CSId
    /// </summary>
    CreateAccount_UnableToGetEntityID,

    /// <summary>
    /// Failed to send email.
    /// </summary>
    CreateAccount_SendMailFailed,

    /// <summary>
    /// Unable to get provider type id.
    /// </summary>
    CreateAccount_UnableToGetProviderTypeID,

    /// <summary>
    /// Unable to get biller id.
    /// </summary>
    CreateAccount_UnableToGetCurrentBillerEntityID,

    /// <summary>
    /// Failed to add user backup plan.
    /// </summary>
    CreateAccount_AddUserBackupPlanFailed,
    
    /// <summary>
    /// Unable to add user backup plan.
    /// </summary>
    CreateAccount_UnableToAddUserBackupPlan,
    
    /// <summary>
    /// Unable to add user account.
    /// </summary>
    CreateAccount_UnableToAddUserAccount,
    
    /// <summary>
    /// Failed to add user customer type id.
    /// </summary>
    CreateAccount_AddUserCustomerTypeFailed,
    
    /// <summary>
    /// Unable to add user customer type id.
    /// </summary>
    CreateAccount_UnableToAddUserCustomerType,
    
    /// <summary>
    /// Failed to add user provider.
    /// </summary>
    CreateAccount_AddUserProviderFailed,
    
    /// <summary>
    /// Unable to add user provider.
    /// </summary>
    CreateAccount_UnableToAddUserProvider,
    
    /// <summary>
    /// Failed to add user biller.
    /// </summary>
    CreateAccount_AddUserBillerFailed,
    
    /// <summary>
    /// Unable to add user biller.
    /// </summary>
    CreateAccount_UnableToAddUserBiller,
    
    /// <summary>
    /// User details Added.
    /// </summary>
    CreateAccount_UserDetailsAdded,

    /// <summary>
    /// Unabled Assign New User Values
    /// </summary>
    CreateAccount_UnableAssignNewUserValues,

    /// <summary>
    /// Unabled to add user backup plan details.
    /// </summary>
    CreateAccount_UnabletoAddUserBackupPlanDetails,

    /// <summary>
    /// UMS - InfiniScale username was not found in the COS_Users table.
    /// </summary>
    CreateAccount_UMSInfiniScaleUserNotFound,

    /// <summary>
    /// UMS - Backup username was not found in the COS_Users table.
    /// </summary>
    CreateAccount_UMSBackupUserNotFound,

    /// <summary>
    /// UMS - Invalid password.
    /// </summary>
    CreateAccount_UMSInvalidPassword,

    /// <summary>
    /// Unable to get original payment plan id.
    /// </summary>
    CreateAccount_UnableToGetOriginalPaymentPlanID,

    /// <summary>
    /// Unabled to Get Upgrade Backup Plan By Payment Plan ID.
    /// </summary>
    CreateAccount_UnabletoGetUpgradeBackupPlanByPaymentPlanID,

    /// <summary>
    /// UMS - account is already cancelled.
    /// </summary>
    CreateAccount_UMSAlreadyCanceled,

    /// <summary>
    /// Storing provider biller: Unabled To Get User Account Process Status.
    /// </summary>
    CreateAccount_UnabletoGetUserAccountProcessStatus,

    /// <summary>
    /// Unable to get merchant account id by currency code.
    /// </summary>
    CreateAccount_UnableToGetMerchantAccountIDByCurrencyCode,

    /// <summary>
    /// Unable to Get Current User Backup Plan By User Name.
    /// </summary>
    CreateAccount_UnableToGetCurrentUserBackupPlanByUserName,

    /// <summary>
    /// Unable to get pro-rated upgrade charge.
    /// </summary>
    CreateAccount_UnableToGetProRatedUpgradeCharge,

    /// <summary>
    /// UMS Upgrade Response - success.
    /// </summary>
    CreateAccount_UMSUpgradeResponseSuccess,

    /// <summary>
    /// UMS Upgrade Response - user name was not found.
    /// </summary>
    CreateAccount_UMSUpgradeResponseUserNameNotFound,

    /// <summary>
    /// UMS Upgrade Response - invalid availability status.
    /// </summary>
    CreateAccount_UMSUpgradeResponseUserProcessStatusPending,

    /// <summary>
    /// UMS Upgrade Response - server could not be found.
    /// </summary>
    CreateAccount_UMSUpgradeResponseServerNotFound,

    /// <summary>
    /// UMS Upgrade Response - server is not active.
    /// </summary>
    CreateAccount_UMSUpgradeResponseServerIsNotActive,

    /// <summary>
    /// UMS Upgrade Response - server is active but no sufficient space is available at the backup destination.
    /// </summary>
    CreateAccount_UMSUpgradeResponseServerIsActiveButInsufficientSpace,

    /// <summary>
    /// UMS Upgrade Response - server is active but is already full.
    /// </summary>
    CreateAccount_UMSUpgradeResponseServerIsActiveButAlreadyFull,

    /// <summary>
    /// UMS Upgrade Response - undefined error.
    /// </summary>
    CreateAccount_UMSUpgradeResponseUndefinedError,

    /// <summary>
    /// Unable to get backup server by user name.
    /// </summary>
    CreateAccount_UnableToGetbackupServerByUserName,

    /// <summary>
    /// Unable to get add event log.
    /// </summary>
    CreateAccount_UnableToAddEventLog,

    /// <summary>
    /// Unable to get administrator email address.
    /// </summary>
    CreateAccount_UnableToGetAdministratorEmail,

    /// <summary>
    /// The event log mail could not be sent to the adminitrator.
    /// </summary>
    CreateAccount_UnableToSendUpgradeEventLogMail,

    /// <summary>
    /// UMS - failed to insert COS_UserBackupPlans record.
    /// </summary>
    CreateAccount_UMSUserBackupPlanInsertFailed,

    /// <summary>
    /// UMS - failed to update COS_UserBackupPlans record.
    /// </summary>
    CreateAccount_UMSUserBackupPlanUpdateFailed,

    /// <summary>
    /// UMS - failed to update COS_UserCustomerType record.
    /// </summary>
    CreateAccount_UMSUserCustomerTypeUpdateFailed,

    /// <summary>
    /// UMS - user account upgrade failed.
    /// </summary>
    CreateAccount_UMSUserUpgradeFailure,

    /// <summary>
    /// UMS - user account profile was not modified.
    /// </summary>
    CreateAccount_UMSUserProfileNotModified,

    /// <summary>
    /// UMS - user transfer is pending.
    /// </summary>
    CreateAccount_UMSTransferPending,

    /// <summary>
    /// UMS - user account was cancelled.
    /// </summary>
    CreateAccount_UMSUserAccountCancelled,

    /// <summary>
    /// UMS - user account was not cancelled.
    /// </summary>
    CreateAccount_UMSUserAccountNotCancelled,

    /// <summary>
    /// Unable to get original backup plan by payment plan id.
    /// </summary>
    CreateAccount_UnableToGetOriginalBackupPlanByPaymentPlanID,

    /// <summary>
    /// Unable to Get Account limit for customer type code.
    /// </summary>
    CreateAccount_UnableToGetAccountLimitForCustomerTypeCode,

    /// <summary>
    /// Account Limit Reached for license key (specific).
    /// </summary>
    CreateAccount_AccountLimitReachedForLicenseKey,

    /// <summary>
    /// Unable to Add User Product TypeCode.
    /// </summary>
    CreateAccount_UnableToAddUserProductTypeCode,

    /// <summary>
    /// Creating account with provider biller component: Account creation failed.
    /// </summary>
    CreateAccount_UnableToValidateLicenseKeyIntegration,

    /// <summary>
    /// Creating account with provider biller component: Account creation failed.
    /// </summary>
    CreateAccount_UnableToGetUserFirstNameAndEmailID,

    /// <summary>
    /// Unabled to get customertypecode.
    /// </summary>
    CreateAccount_UnabletoGetCustomerTypeCode,

    /// <summary>
    /// File or Folder access rights are not sufficient
    /// </summary>
    LBAPI_FileOrFolderAccessDenied = 2000,

    /// <summary>
    /// File or folder do not exists in the backup
    /// </summary>
    LBAPI_FileOrFolderNotExistInBackup,

    /// <summary>
    /// ItemsToRemove parameter contains file or folder that do not exists in the current backup set
    /// </summary>
    LBAPI_FileOrFolderNotExistOnDrive,

    /// <summary>
    /// Invalid BackupType parameter value for the Set_BackupType method
    /// </summary>
    LBAPI_InvalidBackupType,

    /// <summary>
    /// Invalid CompressionLevel parameter value for the Set_CompressionLevel method
    /// </summary>
    LBAPI_InvalidCompressionLevel,

    /// <summary>
    /// Invalid CustomFilterCriteria parameter value for the Set_CustomFilterCriteria and Set_CustomDateCriteria methods
    /// </summary>
    LBAPI_InvalidCustomFilterCriteria,

    /// <summary>
    /// Invalid ExcludeHiddenFilesAndFolders parameter value for the Set_Options method
    /// </summary>
    LBAPI_InvalidExcludeHiddenFilesAndFolders,

    /// <summary>
    /// Invalid ExcludeSystemFilesAndFolders parameter value for the Set_Options method
    /// </summary>
    LBAPI_InvalidExcludeSystemFilesAndFolders,

    /// <summary>
    /// Invalid name specified for file or folder 
    /// </summary>
    LBAPI_InvalidFileOrFolderName,

    /// <summary>
    /// Non-existed item specified for recovery
    /// </summary>
    LBAPI_InvalidItemsToRecovery,

    /// <summary>
    /// ItemsToRecovery parameter of Recover method is different from ItemsToRecovery parameter of GetBackupStructure method
    /// </summary>
    LBAPI_InvalidItemListChanged,

    /// <summary>
    /// Invalid OverwriteMode parameter value for the Recover method
    /// </summary>
    LBAPI_InvalidOverwriteMode,

    /// <summary>
    /// Invalid Password parameter value for the BackupSet_UnprotectPassword method
    /// </summary>
    LBAPI_InvalidPassword,

    /// <summary>
    /// Invalid RecoveryPath parameter value for the Recover method
    /// </summary>
    LBAPI_InvalidRecoveryPath,

    /// <summary>
    /// Invalid SetCurrentTime parameter value for the Recover method
    /// </summary>
    LBAPI_InvalidSetCurrentTime,

    /// <summary>
    /// Invalid SetFileSystemPrivileges parameter value for the Recover method
    /// </summary>
    LBAPI_InvalidSetFileSystemPrivileges,

    /// <summary>
    /// Invalid SplittingSize parameter value for the BackupSet_SetSplittingSize method
    /// </summary>
    LBAPI_InvalidSplittingSize,

    /// <summary>
    /// Invalid LongPriority parameter value for the Get_ThreadPriority and Set_ThreadPriority methods
    /// </summary>
    LBAPI_InvalidThreadPriority,

    /// <summary>
    /// Method is not implemented yet
    /// </summary>
    LBAPI_NotImplemented,

    /// <summary>
    /// Unknown error 
    /// </summary>
    LBAPI_UnknownError,

    /// <summary>
    /// Invalid parameter
    /// </summary>
    LBAPI_InvalidParameter,

    /// <summary>
    /// Cannot open backup set
    /// </summary>
    LBAPI_CannotOpenBackupSet,

    /// <summary>
    /// Cannot close backup set
    /// </summary>
    LBAPI_CannotCloseBackupSet,

    /// <summary>
    /// File is directory
    /// </summary>
    LBAPI_FileIsDirectory,

    /// <summary>
    /// Cannot read backup set
    /// </summary>
    LBAPI_CannotReadBackupSet,

    /// <summary>
    /// File is not backup set
    /// </summary>
    LBAPI_FileIsNotBackupSet,

    /// <summary>
    /// Cannot create COM object
    /// </summary>
    LBAPI_CannotCreateCOMObject,

    /// <summary>
    /// Backup set was not found
    /// </summary>
    LBAPI_BackupSetOrPartNotFound,

    /// <summary>
    /// Backup set was not opened
    /// </summary>
    LBAPI_BackupSetIsNotOpened,

    /// <summary>
    /// Cannot obtain exclusion filter
    /// </summary>
    LBAPI_CannotObtainExclusionFilter,

    /// <summary>
    /// Not enough memory
    /// </summary>
    LBAPI_NotEnoughMemory,

    /// <summary>
    /// Cannot build file set
    /// </summary>
    LBAPI_CannotBuildFileSet,

    /// <summary>
    /// Cannot edit incremental backup
    /// </summary>
    LBAPI_CannotEditIncrementalBackup,

    /// <summary>
    /// Cannot enable password protection
    /// </summary>
    LBAPI_CannotEnablePasswordProtection,

    /// <summary>
    /// Cannot change password protection mode
    /// </summary>
    LBAPI_CannotChangePasswordProtectionMode,

    /// <summary>
    /// Cannot set compression level
    /// </summary>
    LBAPI_CannotSetCompressionLevel,

    /// <summary>
    /// Protection password is empty
    /// </summary>
    LBAPI_ProtectionPasswordIsEmpty,

    /// <summary>
    /// Path contains trailing digits
    /// </summary>
    LBAPI_TrailingDigitsAreNotAllowed,

    /// <summary>
    /// Cannot create backup set
    /// </summary>
    LBAPI_CannotCreateBackupSet,

    /// <summary>
    /// Backup was not opened for editing
    /// </summary>
    LBAPI_BackupWasNotOpenedForEditing,

    /// <summary>
    /// Maximum number of backup sets is reached
    /// </summary>
    LBAPI_MaximumNumberOfBackupSetIsReached,

    /// <summary>
    /// Operation is aborted by user
    /// </summary>
    LBAPI_OperationIsAbortedByUser,

    /// <summary>
    /// Cannot commit backup set
    /// </summary>
    LBAPI_CannotCommitBackupSet,

    /// <summary>
    /// File set is empty
    /// </summary>
    LBAPI_FileSetIsEmpty,

    /// <summary>
    /// Error occurred during processing files
    /// </summary>
    LBAPI_BackupFilesAndFoldersProcessingError,

    /// <summary>
    /// Uncommitted backup set
    /// </summary>
    LBAPI_BackupSetIsNotCommitted,

    /// <summary>
    /// Backup set is not protected
    /// </summary>
    LBAPI_BackupSetIsNotPasswordProtected,

    /// <summary>
    /// Cannot set filter some file or folder because there is already incremental backup
    /// </summary>
    LBAPI_CannotSetExclusionFilter,

    /// <summary>
    /// Password is not correct
    /// </summary>
    LBAPI_IncorrectPassword,

    /// <summary>
    /// Recovery is not started
    /// </summary>
    LBAPI_RecoveryNotRunned,

    /// <summary>
    /// Backup is not started
    /// </summary>
    LBAPI_BackupNotRunned,

    /// <summary>
    /// Specified path contains directory.
    /// </summary>
    LBAPI_DirectoryIsFile,

    /// <summary>
    /// Backup is already running.
    /// </summary>
    LBAPI_BackupIsAlreadyRunning,

    /// <summary>
    /// Recovery is already running.
    /// </summary>
    LBAPI_RecoveryIsAlreadyRunning,

    /// <summary>
    /// No protected files to protect
    /// </summary>
    NothingToProtect = 3000,

    /// <summary>
    /// No unprotected files to unprotect
    /// </summary>
    NothingToUnProtect,

    /// <summary>
    /// File or folder does not exist or access was denied
    /// </summary>
    FileOrFolderDoesNotExistOrAccessDenied,

    /// <summary>
    /// No systems found
    /// </summary>
    NoSystemsFound,

    /// <summary>
    /// No files found
    /// </summary>
    NoFilesFound,

    /// <summary>
    /// System does not exist
    /// </summary>
    SystemDoesNotExist,

    /// <summary>
    /// Backup was not started
    /// </summary>
    NothingToStop,

    /// <summary>
    /// Already authenticated
    /// </summary>
    AlreadyAuthenticated,

    /// <summary>
    /// Method not implemented
    /// </summary>
    MethodNotImplemented,

    /// <summary>
    /// Upload agent is not running, propeby error or was stopped.
    /// </summary>
    UploadAgentIsNotRunning,
  }
  #endregion
}
