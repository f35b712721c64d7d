using System;

namespace CalnoNo
{
  /// <summary>
  /// Contains all Backup File Types
  /// </summary>
  public enum BackupFileType
  {
    /// <summary>
    /// file type is NORMAL/ONLINE = 1
    /// </summary>
    ONLINE = 1,

    /// <summary>
    /// file type is OFFLINE = 2
    /// </summary>
    OFFLINE = 2,
  }

  /// <summary>
  /// Contains all Backup Phases
  /// </summary>
  public enum BackupStates
  {
    /// <summary>
    /// A new backup (uiState = 100)
    /// </summary>
    NewBackup = 100,

    /// <summary>
    /// Continue a previous backup from where it was stopped (uiState = 200)
    /// </summary>
    ContinueBackup = 200,

    /// <summary>
    /// Verification of the backup with the server (uiState = 300)
    /// </summary>
    FilesVerify = 300,

    /// <summary>
    /// Compression of files before uploading to the server (uiState = 400)
    /// </summary>
    FilesCompress = 400,

    /// <summary>
    /// Backup finished and data uploading (Online Files) (uiState = 500)
    /// </summary>
    OfflineBackupUpload = 500,

    /// <summary>
    /// Backup finished and data uploading (Offline Files) (uiState = 600)
    /// </summary>
    OnlineBackupUpload = 600,
  }

  /// <summary>
  /// UI states for all dialogs
  /// </summary>
  public enum UIStates
  {
    /// <summary>
    /// Show a Notification Bubbel (uiState = 300)
    /// </summary>
    NotificationBubble = 300,

    /// <summary>
    /// Show an Inform Message Box (uiState = 310)
    /// </summary>
    InformMessageBox = 310,

    /// <summary>
    /// Show a Confirmation Message Box (uiState = 320)
    /// </summary>
    ConfirmationMessageBox = 320,
  }

  /// <summary>
  /// Backup Job phases:
  /// </summary>
  public enum BackupPhases
  {
    /// <summary>
    /// Collecting (uiState = 100)
    /// </summary>
    Collecting = 100,

    /// <summary>
    /// Verifying (uiState = 200)
    /// </summary>
    Verifying = 200,

    /// <summary>
    /// Compressing (uiState = 300)
    /// </summary>
    Compressing = 300,

    /// <summary>
    /// Uploading (uiState = 400)
    /// </summary>
    Uploading = 400,
  }

  /// <summary>
  /// Web service backup delta type
  /// </summary>
  public enum BackupDeltaType
  {
    /// <summary>
    /// Full backup
    /// </summary>
    Full = 1,

    /// <summary>
    /// Content Streaming backup
    /// </summary>
    ContentStreaming = 2,

    /// <summary>
    /// Version Streaming backup
    /// </summary>
    VersionStreaming = 3,

    /// <summary>
    /// Offline Version Streaming backup
    /// </summary>
    OfflineVersionStreaming = 4,

    /// <summary>
    /// Incremental backup
    /// </summary>
    Incremental = 5,
  }

  /// <summary>
  /// Folder server binary
  /// </summary>
  public enum ServerBinaries
  {
    /// <summary>
    /// Path: Temp/OSB FileListCtrl [Backup file list object] Server binary files
    /// </summary>
    FileListCtrl = 0,

    /// <summary>
    /// Path: Temp/OSB SetupCtrl ServerBinaries [Setup auto update controll files] Server binary files
    /// </summary>
    SetupCtrl = 1,

    /// <summary>
    /// Path: Temp/OSB Setup [Setup product files] Server binary files
    /// </summary>
    Setup = 2,

    /// <summary>
    /// Path: Temp/OSB Reconnect [Reconnect files] Server binary files
    /// </summary>
    Reconnect = 3,
  }

  /// <summary>
  /// Web service backup result code
  /// </summary>
  public enum ResultCode
  {


    /* 0 - 9 Generic results */

    /// <summary>
    /// It means that all OK
    /// </summary>
    Success = 0,

    /// <summary>
    /// If the web service fails with that error then the VALSAFEN backup serivce must show the message: To avoid damaging your backup files update your product first. 
    /// The message SHOULD appear ONCE and do not try again. 
    /// We have make some changes on the way we store files on the server and if you update the service your OS won't work properly
    /// </summary>
    BackupServiceNeedToBeUpdated = 1,

    /// <summary>
    /// If the web service fails with that error then the VALSAFEN backup service must shows the message: "For higher security reasons we need to update your login credentials. Click on Change Data under the Connection section to make the changes. 
    /// You will be asked for your current password (the one you registered with) and a new one. You can keep your old password. (You need to have 2MB space in your local Documents folder for this) " 
    /// and when the user clicks OK redirect to the command line application
    /// </summary>
    BackupServiceNeedUpdateLoginInfo = 2,

    /// <summary>
    /// If the web service returns that error, they try one more time (even the web service returns NoResponse)
    /// </summary>
    ServerNoResponse = 3,

    /// <summary>
    /// If the web service return that error then the VALSAFEN Online Backup service must display "Unknown Server Error #4" 
    /// and doesn't try again. 
    /// Note that when the server returns ANY error we must write it to the VALSAFENBackup.log file
    /// </summary>
    ServerUnknownError = 4,

    /// <summary>
    /// If an exception is thrown when the service tries to contact the web service then the backup service must return "Connection Error #5" only for that exception
    /// To be more specific we must return connection error if a web exception is thrwon(using spy++ we must find ALL possible exceptions and handle them seperately on a method,
    /// on the one hand we return connection error and on the other hand in  the method that checks
    /// </summary>
    ConnectionFailed = 5,

    /// <summary>
    /// If the web service return that error then the VALSAFEN Online Backup service must display "Unknown Server/Agent Error #6" 
    /// and doesn't try again. 
    /// Note that when we return this error, we must write it to the VALSAFENBackup.log file
    /// </summary>
    ServerUnknownAgentError = 6,

    /// <summary>
    /// This error schould almost never occured, we use it only for production backup files backward compatibility (old backup files with no fileListID)
    /// </summary>
    InvalidServerFileListID = -7,

    /// <summary>
    /// This code is negative, like InvalidServerFileListID above, so it falls outside every
    /// numbered group in this enum. A check by range, such as a test for 20 to 29 for
    /// authentication results, will never place either negative code in a group. Code that treats
    /// every value below some bound as a generic result must allow for these two.
    /// </summary>
    ClassMembersAreInvalid = -8,



    /* 10 - 19 Windows Agent specific messages */



    /* 20 - 29 Authentication messages */

    /// <summary>
    /// If the web service return that error then the backup service show error message: '{0}'
    /// </summary>
    RemoteFileListIDIsNull = 20,

    /// <summary>
    /// If the web service return that error then the backup service show error message: 'User '{0}' was not found in the system
    /// </summary>
    UserNameCouldNotBeFound = 21,

    /// <summary>
    /// If the web service return that error then the backup service show error message for message 24: You have to wait {x} more minutes before you can try again. 
    /// </summary>
    ExceededAuthenticationRetries = 24,

    /// <summary>
    /// If the web service return that error then the backup service show error message for message 25-26: Your account is deactivated by your Online Backup administrator. OR Your trial account has expired. 
    /// </summary>
    DisabledOrNotVerifiedUserAccount = 25,

    /// <summary>
    /// If the web service return that error then the backup service show error message for message 25-26: Your account is deactivated by your Online Backup administrator. OR Your trial account has expired. 
    /// </summary>
    DisabledOrNotVerifiedUserReseller = 26,

    /// <summary>
    /// If the web service return that error then the backup service show error message for message 30: Your backup service needs to be updated. Please Login to registration site to update your service or consult your Administrator.
    /// </summary>
    RecoveryServiceCouldNotBeUpdated = 30,

    /// <summary>
    /// Client account does not exist in open source version of backup server.
    /// </summary>
    ClientAuthenticationFailed = 31,

    /// <summary>
    /// If the web service return that error then the backup service show error message for message 33: The users web plan type was not found in the databse
    /// </summary>
    UserWebPlanNotFound = 33,

    /// <summary>
    /// If the web service return that error then the backup service show error message for message 34: The user web plan settings was not found in the databse
    /// </summary>
    UserWebPlanSettingsNotFound = 34,

    /// <summary>
    /// If the web service return that error then the backup service show error message for message 34: At the moment the service can't be started since we are performing database maintenance. The whole procedure will end very soon, try checking the service again soon.
    /// </summary>
    DBMaintenance = 35,

    /// <summary>
    /// If the web service return that error then the backup service do not show any message
    /// </summary>
    ScheduleNotRunning = 36,


    /* 40 - 49 Recovery messages */

    /// <summary>
    /// If the web service return that error then the backup service show error message for message 40: Server file does not exists
    /// </summary>
    FileDoesNotExistInServer = 40,

    /// <summary>
    /// If the web service return that error then the backup service show error message for message 41: The version you want to restore does not exist
    /// </summary>
    VersionDoesNotExistInDatabase = 41,

    /// <summary>
    /// If the web service return that error then the backup service show error message for message 42: Recovery version has no data blocks [For instance transaction failed due to deadlock]
    /// </summary>
    VersionHasNoDataBlocks = 42,



    /* 50 - 59 Backup messages */

    /// <summary>
    /// If the web service return that error then the backup service show error message for message 50: Your have to upgrade your account type. [The client has reached his backup limit]
    /// </summary>
    ClientHasReachedHisBackupLimit = 50,

    /// <summary>
    /// If the web service return that error then the backup service show error message for message 51: You have no file versions subscription
    /// </summary>
    NoFileVersionsAllowedForClient = 51,

    /// <summary>
    /// If the web service return that error then the backup service show error message for message 52: You can not use cross server file versions
    /// </summary>
    CrossServerFileVersionsNotAllowedForClient = 52,

    /// <summary>
    /// If the web service return that error then the backup service show error message for message 53: The client is not allowed of rename folders
    /// </summary>
    FolderOrFileRenameNotAllowedForClient = 53,

    /// <summary>
    /// If the web service return that error then the backup service show error message for message 54: The client is not allowed of delete folders
    /// </summary>
    FolderAndFileDeleteNotAllowedForClient = 54,

    /// <summary>
    /// If the web service return that error then the backup service show error message for message 55: You are not allowed to delete a file.
    /// </summary>
    FileDeleteNotAllowedForClient = 55,

    /// <summary>
    /// If the web service return that error then the backup service show error message for message 56: You have reached your day limit of deleting folders.
    /// </summary>
    FolderDeleteReachedDayLimitForClient = 56,

    /// <summary>
    /// If the web service return that error then the backup service show error message for message 57: You have reached your day limit of deleting files.
    /// </summary>
    FileDeleteReachedDayLimitForClient = 57,

    /// <summary>
    /// If the web service return that error then the backup service show error message for message 58: You are not allowed to change the maximum number of file versions
    /// </summary>
    ChangeFileVersionSettingsNotAllowedForClient = 58,

    /// <summary>
    /// If the web service return that error then the backup service show error message for message 59: You are not allowed to enable the open file backup.
    /// </summary>
    AccountOpenFileNotAllowedForClient = 59,


    /* 60 - 69 File/Folder messages */

    /// <summary>
    /// If the web service return that error then the backup service show error message for message 61-63: The client file is outside of the backup root folder
    /// </summary>
    ClientFileIsOutsideOfTheFileListRoot = 61,

    /// <summary>
    /// If the web service return that error then the backup service show error message for message 62: The client file is not voided on your account!
    /// </summary>
    ClientFileIsNotVoided = 62,

    /// <summary>
    /// If the web service return that error then the backup service show error message for message 63: When we move the client file it unvoided it SELECT member file doesn't exist
    /// </summary>
    SELECTMemberFileIsMissingAsFailureAfterRenameOrMove = 63,

    /// <summary>
    /// If the web service return that error then the backup service show error message for message 61: The old client file path does not exists in the database!
    /// </summary>
    ClientFileIsOutsideOfTheFileList = 64,
    

    /* 235 - 236 Critical web service internal errors */

    InvalidSQLInput = 235,

    /// <summary>
    /// InvalidSQLInput and this member have the values 235 and 236, yet they are listed between the
    /// 60 - 69 and 70 - 79 groups. Every member has an explicit value, so its place in the list
    /// changes nothing, and the list is not in numeric order. The groups also have gaps: no member
    /// uses 7 to 19, 22, 23, 27 to 29, 32, 37 to 39, 43 to 49, 60, 65 to 69, 78, 79 or 82 to 234.
    /// An int cast to ResultCode keeps its number even when no member has that value, and ToString
    /// then returns the bare number. So a switch over these codes needs a default branch, and
    /// Enum.IsDefined is what tells a listed code from an unlisted one.
    /// </summary>
    InvalidPathInput = 236,




    /* 70 - 79 File sharing */

    /// <summary>
    /// If the web service return that error then the backup agent show error message for message: '{0}'
    /// </summary>
    UnknownShareServerError = 70,

    /// <summary>
    /// If the web service return that error then the backup agent show error message for message: 'Account doesn't have any shared files'
    /// </summary>
    NoSharedFilesFound = 71,

    /// <summary>
    /// If the web service return that error then the backup agent show error message for message: 'The requested file is not shareable'
    /// </summary>
    FileNotShareable = 72,

    /// <summary>
    /// If the web service return that error then the backup agent show error message for message: 'The requested file does not exist'
    /// </summary>
    SharedFileNotExist = 73,

    /// <summary>
    /// If the web service return that error then the backup agent show error message for message: 'File was shared with the sender but it was deleted'
    /// </summary>
    ReSharedFileNotExist = 74,

    /// <summary>
    /// If the web service return that error then the backup agent show error message for message: 'The request share by account was not found. Probably the share was deleted by the sender account'
    /// </summary>
    ShareByAccountNotFound = 75,

    /// <summary>
    /// If the web service return that error then the backup agent show error message for message: 'Share id does not exist'
    /// </summary>
    ShareFileShareNotFound = 76,

    /// <summary>
    /// If the web service return that error then the backup agent show error message for message: 'Share id does not exist'
    /// </summary>
    ReShareFileShareNotFound = 77,


    /* 80 - 90 SQL errors */

    /// <summary>
    /// A SQL error occurred in the SQL server. Retrying may solve the problem.
    /// </summary>
    DBError = 80,

    /// <summary>
    /// Specifies a hidden error the is returned from the WCF service on Windows Agent
    /// </summary>
    ControllerNotFoundException = 81,
  }
}
