using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace CalnoNo
{
  /// <summary>
  /// Contains all generic backup delta struct members
  /// </summary>
  public struct GenericBackupDelta
  {
    /// <summary>
    /// Full backup
    /// </summary>
    public int Full;
    
    /// <summary>
    /// Incremental backup
    /// </summary>
    public int Incremental;
    
    /// <summary>
    /// Content Streaming backup
    /// </summary>
    public int ContentStreaming;
    
    /// <summary>
    /// Version Streaming backup
    /// </summary>
    public int VersionStreaming;
    
    /// <summary>
    /// Version Streaming backup
    /// </summary>
    public int OfflineVersionStreaming;
  }

  /// <summary>
  /// Contains all backup options for a specific backup job
  /// </summary>
  public struct BackupOptions
  {
    /// <summary>
    /// BackupOptions is a struct, so assignment, passing by value and reading it from a property or
    /// collection all produce copies. Setting a property on a copy leaves the source unchanged. The
    /// compiler rejects setting a member directly on a value returned by a property, so the copy
    /// must be changed and then assigned back. No setter in this struct checks its value: any int,
    /// a null string and a null Image are all stored as given.
    /// </summary>
    private bool eventLogEnabled;
    private bool checkWhenBackup;
    private bool autoRetryEnabled;
    private bool autoSaveReportEnabled;
    private bool automaticUpdateEnabled;
    private bool bIsCompatibilityCheckEnabled;
    private bool bIsStreamingLogEnabled;
    private bool useAsianLanguage;
    private bool useMultiLanguageNames;
    private bool bLogNetworkTransferEnabled;
    private bool backupOnFirstDayEnabled;
    private bool backupOnLastDayEnabled;
    private bool useTempPath;
    private bool accountUploadLimitResetAut;
    private bool useSQLSecondaryServer;
    private bool bIsBackup;
    private int filesCount;
    private int folderCount;
    /// <summary>
    /// compressedSize, totalSize and uploadedSize are int, so each holds at most 2,147,483,647.
    /// Under the default unchecked arithmetic, adding 1 to that value wraps to -2,147,483,648.
    /// AccountUploadLimit and AccountUploadLimitTime use long instead.
    /// </summary>
    private int compressedSize;
    private int totalSize;
    private int uploadedSize;
    private int useUploadBuffer;
    private int outputDestination;
    private int authAttempts;
    private int delayBetweenAttempts;
    private int maxRetryAttemptsEnabled;
    private int preventStandBy;
    private int screenSaverType;
    private int compression;
    private int preservedFilesVersionsBeforeRestore;
    private int accountUploadLimitRateValue;
    private int accountUploadLimitRateType;
    private int accountUploadLimitTimeValue;
    private int accountUploadLimitTimeType;
    private int throttlingLevel;
    private int nCryptLib;
    private int remoteFileListID;
    private long accountUploadLimit;
    private long accountUploadLimitTime;
    private long elapsedTime;
    /// <summary>
    /// This field is kept apart from the string backupJobCompleted; setting either property leaves
    /// the other unchanged. A DateTime field that was never set reads as DateTime.MinValue.
    /// </summary>
    private DateTime backupJobCompletedDateTime;
    /// <summary>
    /// The Date and Time fields are two independent DateTime values. Nothing in this struct joins
    /// them or checks one against the other.
    /// </summary>
    private DateTime preservedFilesVersionsBeforeRestoreDate;
    private DateTime preservedFilesVersionsBeforeRestoreTime;
    /// <summary>
    /// In default(BackupOptions) this field is 0, and no BackupDeltaType member has that value,
    /// since the members run from 1 to 5. An unset options value is therefore not equal to
    /// BackupDeltaType.Full. The same holds for offlineBackupDeltaType.
    /// </summary>
    private BackupDeltaType onlineBackupDeltaType;
    private BackupDeltaType offlineBackupDeltaType;
    /// <summary>
    /// This field is 0 by default, but BackupStates members start at NewBackup = 100. An unset
    /// status must be tested for directly, because it does not read as NewBackup. The same holds
    /// for offlineStatus.
    /// </summary>
    private BackupStates onlineStatus;
    private BackupStates offlineStatus;
    /// <summary>
    /// In default(BackupOptions), destination, backupJobCompleted and tempPath are null, not empty
    /// strings, so readers must handle null.
    /// </summary>
    private string destination;
    private string backupJobCompleted;
    private string tempPath;
    /// <summary>
    /// Copying the struct copies only this reference, so every copy points at the same Image.
    /// Nothing in the struct disposes the image, so disposing it through one copy affects all the
    /// others.
    /// </summary>
    private Image screenSaverImage;

    /// <summary>
    /// Backup completed date time
    /// </summary>
    public DateTime BackupJobCompletedDateTime
    {
      get { return this.backupJobCompletedDateTime; }
      set { this.backupJobCompletedDateTime = value; }
    }

    /// <summary>
    /// True if the backup flag is enabled
    /// </summary>
    public bool IsBackup
    {
      get { return this.bIsBackup; }
      set { this.bIsBackup = value; }
    }

    /// <summary>
    /// Flag for enabling multi language fiile/folder names
    /// </summary>
    public bool UseMultiLanguageNames
    {
      get { return this.useMultiLanguageNames; }
      set { this.useMultiLanguageNames = value; }
    }

    /// <summary>
    /// Backup completed date
    /// </summary>
    public string BackupJobCompleted
    {
      get { return this.backupJobCompleted; }
      set { this.backupJobCompleted = value; }
    }

    /// <summary>
    /// The destination container of the backup
    /// </summary>
    public string Destination
    {
      get { return this.destination; }
      set { this.destination = value; }
    }


    /// <summary>
    /// Flag for enabling AutoRecovery and Unsaved documents backup
    /// </summary>
    public bool UseTempPath
    {
      get { return this.useTempPath; }
      set { this.useTempPath = value; }
    }

    /// <summary>
    /// The path for saving the AutoRecovery and Unsaved documents
    /// </summary>
    public string TempPath
    {
      get { return this.tempPath; }
      set { this.tempPath = value; }
    }

    /// <summary>
    /// Flag for enabling event logging
    /// </summary>
    public bool EventLogEnabled
    {
      get { return this.eventLogEnabled; }
      set { this.eventLogEnabled = value; }
    }

    /// <summary>
    /// The number of file found on the local computer
    /// </summary>
    public int FilesCount
    {
      get { return this.filesCount; }
      set { this.filesCount = value; }
    }

    /// <summary>
    /// The number of folders found on the local computer
    /// </summary>
    public int FolderCount
    {
      get { return this.folderCount; }
      set { this.folderCount = value; }
    }

    /// <summary>
    /// The total size of the backup [currently uploaded]
    /// </summary>
    public int TotalSize
    {
      get { return this.totalSize; }
      set { this.totalSize = value; }
    }

    /// <summary>
    /// The total size of the backup after compression
    /// </summary>
    public int CompressedSize
    {
      get { return this.compressedSize; }
      set { this.compressedSize = value; }
    }

    /// <summary>
    /// The size of the data uploaded
    /// </summary>
    public int UploadedSize
    {
      get { return this.uploadedSize; }
      set { this.uploadedSize = value; }
    }

    /// <summary>
    /// Flag for enabling buffer [Not implemented]
    /// </summary>
    public int UploadBuffer
    {
      // This is an int, so any value is kept, and nothing in this struct maps it to true or false.
      get { return this.useUploadBuffer; }
      set { this.useUploadBuffer = value; }
    }

    /// <summary>
    /// Flag for enabling check when backup 
    /// </summary>
    public bool CheckWhenBackup
    {
      get { return checkWhenBackup; }
      set { checkWhenBackup = value; }
    }

    /// <summary>
    /// Flag for changing the output destination
    /// </summary>
    public int OutputDestination
    {
      get { return this.outputDestination; }
      set { this.outputDestination = value; }
    }

    /// <summary>
    /// Flag for the enabled authentication attempts
    /// </summary>
    public int AuthenticationAttempts
    {
      get { return this.authAttempts; }
      set { this.authAttempts = value; }
    }

    /// <summary>
    /// Flag for the delay between attempts
    /// </summary>
    public int DelayBetweenAttempts
    {
      get { return this.delayBetweenAttempts; }
      set { this.delayBetweenAttempts = value; }
    }

    /// <summary>
    /// Flag for enabling auto retry
    /// </summary>
    public bool AutoRetryEnabled
    {
      get { return this.autoRetryEnabled; }
      set { this.autoRetryEnabled = value; }
    }

    /// <summary>
    /// Flag for enabling auto save log
    /// </summary>
    public bool AutoSaveReportEnabled
    {
      get { return this.autoSaveReportEnabled; }
      set { this.autoSaveReportEnabled = value; }
    }

    /// <summary>
    /// Flag for enabling max retry attempts
    /// </summary>
    public int MaxRetryAttemtpsEnabled
    {
      get { return this.maxRetryAttemptsEnabled; }
      set { this.maxRetryAttemptsEnabled = value; }
    }

    /// <summary>
    /// Flag for enabling automatic updates
    /// </summary>
    public bool AutomaticUpdateEnabled
    {
      get { return this.automaticUpdateEnabled; }
      set { this.automaticUpdateEnabled = value; }
    }

    /// <summary>
    /// Flag for preventing standby
    /// </summary>
    public int StandByPreventionType
    {
      get { return this.preventStandBy; }
      set { this.preventStandBy = value; }
    }

    /// <summary>
    /// Flag for enabling offline backup file versions
    /// </summary>
    public bool OfflinePreservedFilesVersionsBeforeRestoreEnabled
    {
      // Stored in bIsCompatibilityCheckEnabled; no other property of this struct reads or writes
      // that field.
      get { return this.bIsCompatibilityCheckEnabled; }
      set { this.bIsCompatibilityCheckEnabled = value; }
    }

    /// <summary>
    /// Flag for enabling online backup file versions
    /// </summary>
    public bool OnlinePreservedFilesVersionsBeforeRestoreEnabled
    {
      // Stored in bIsStreamingLogEnabled; no other property of this struct reads or writes that
      // field.
      get { return this.bIsStreamingLogEnabled; }
      set { this.bIsStreamingLogEnabled = value; }
    }

    /// <summary>
    /// Flag for Asian language
    /// </summary>
    public bool UseAsianLanguage
    {
      get { return useAsianLanguage; }
      set { useAsianLanguage = value; }
    }

    /// <summary>
    /// Type of the screensaver that will be displayed during backup
    /// </summary>
    public int ScreenSaverType
    {
      get { return this.screenSaverType; }
      set { this.screenSaverType = value; }
    }

    /// <summary>
    /// Flag for the image on the screensaver
    /// </summary>
    public Image ScreenSaverImage
    {
      get { return this.screenSaverImage; }
      set { this.screenSaverImage = value; }
    }

    /// <summary>
    /// Flag for logging the network activities
    /// </summary>
    public bool LogNetworkTransfer
    {
      get { return this.bLogNetworkTransferEnabled; }
      set { this.bLogNetworkTransferEnabled = value; }
    }

    /// <summary>
    /// Flag for setting the level of compression
    /// </summary>
    public int Compression
    {
      // Any int is accepted. VALSAFENStatusField documents its compression combo box as 0..9, but
      // this setter does not clamp values to that range.
      get { return this.compression; }
      set { this.compression = value; }
    }

    /// <summary>
    /// Type of encryption library algorithm to be used
    /// </summary>
    public int NCryptLib
    {
      // This is a plain int, not an enum, so the compiler cannot reject an unknown algorithm
      // number.
      get { return this.nCryptLib; }
      set { this.nCryptLib = value; }
    }

    /// <summary>
    /// Flag for enabling backup on first day of every month
    /// </summary>
    public bool BackupOnFirstDayEnabled
    {
      get { return this.backupOnFirstDayEnabled; }
      set { this.backupOnFirstDayEnabled = value; }
    }

    /// <summary>
    /// Flag for enabling backup on las day of every month
    /// </summary>
    public bool BackupOnLastDayEnabled
    {
      get { return this.backupOnLastDayEnabled; }
      set { this.backupOnLastDayEnabled = value; }
    }

    /// <summary>
    /// Backup days preservation periods
    /// </summary>
    public int PreservedFilesVersionsBeforeRestore
    {
      get { return this.preservedFilesVersionsBeforeRestore; }
      set { this.preservedFilesVersionsBeforeRestore = value; }
    }

    /// <summary>
    /// Backup preservation date
    /// </summary>
    public DateTime PreservedFilesVersionsBeforeRestoreDate
    {
      get { return this.preservedFilesVersionsBeforeRestoreDate; }
      set { this.preservedFilesVersionsBeforeRestoreDate = value; }
    }

    /// <summary>
    /// Backup preservation time
    /// </summary>
    public DateTime PreservedFilesVersionsBeforeRestoreTime
    {
      get { return this.preservedFilesVersionsBeforeRestoreTime; }
      set { this.preservedFilesVersionsBeforeRestoreTime = value; }
    }

    /// <summary>
    /// Flag for enabling limitation of the upload size
    /// </summary>
    public bool AccountUploadLimitEnabled
    {
      // Stored in accountUploadLimitResetAut, which only this property uses. Turning it off does
      // not clear AccountUploadLimit or the rate and time values.
      get { return accountUploadLimitResetAut; }
      set { accountUploadLimitResetAut = value; }
    }

    /// <summary>
    /// Limitation of upload size
    /// </summary>
    public long AccountUploadLimit
    {
      // This is a long, unlike the int rate and time values beside it. The struct keeps no link
      // between this total and AccountUploadLimitRateValue or AccountUploadLimitRateType, so each
      // one has to be set separately.
      get { return this.accountUploadLimit; }
      set { this.accountUploadLimit = value; }
    }

    /// <summary>
    /// Default limitation of upload size
    /// </summary>
    public int AccountUploadLimitRateValue
    {
      get { return this.accountUploadLimitRateValue; }
      set { this.accountUploadLimitRateValue = value; }
    }

    /// <summary>
    /// Default limitation of upload size
    /// </summary>
    public int AccountUploadLimitRateType
    {
      get { return this.accountUploadLimitRateType; }
      set { this.accountUploadLimitRateType = value; }
    }
    
    /// <summary>
    /// Default time limitation of upload size
    /// </summary>
    public long AccountUploadLimitTime
    {
      // This is a long here, while DefaultBackupOptions keeps AccountUploadLimitUnixTime as an
      // int. Copying this value into that property needs an explicit cast. In an unchecked context
      // that cast drops the high bits of anything above 2,147,483,647.
      get { return this.accountUploadLimitTime; }
      set { this.accountUploadLimitTime = value; }
    }

    /// <summary>
    /// Default days limitation of upload size
    /// </summary>
    public int AccountUploadLimitTimeValue
    {
      get { return this.accountUploadLimitTimeValue; }
      set { this.accountUploadLimitTimeValue = value; }
    }

    /// <summary>
    /// Default hours/minutes limitation of upload size
    /// </summary>
    public int AccountUploadLimitTimeType
    {
      get { return this.accountUploadLimitTimeType; }
      set { this.accountUploadLimitTimeType = value; }
    }
    
    /// <summary>
    /// Thrpttling level for the internal ITComponent
    /// </summary>
    public int ThrottlingLevel
    {
      get { return this.throttlingLevel; }
      set { this.throttlingLevel = value; }
    }

    /// <summary>
    /// Flag for using secondary SQL server [never implemented functionality]
    /// </summary>
    public bool UseSQLSecondaryServer
    {
      get { return this.useSQLSecondaryServer; }
      set { this.useSQLSecondaryServer = value; }
    }

    /// <summary>
    /// Flag for online backup type
    /// </summary>
    public BackupDeltaType OnlineBackupDeltaType
    {
      get { return this.onlineBackupDeltaType; }
      set { this.onlineBackupDeltaType = value; }
    }

    /// <summary>
    /// Flag for offline backup type
    /// </summary>
    public BackupDeltaType OfflineBackupDeltaType
    {
      get
      {
        return this.offlineBackupDeltaType;
      }
      set
      {
        this.offlineBackupDeltaType = value;
      }
    }

    /// <summary>
    /// Flag for online backup status
    /// </summary>
    public BackupStates OnlineStatus
    {
      get
      {
        return this.onlineStatus;
      }
      set
      {
        this.onlineStatus = value;
      }
    }

    /// <summary>
    /// Flag for offline backup status
    /// </summary>
    public BackupStates OfflineStatus
    {
      get
      {
        return this.offlineStatus;
      }
      set
      {
        this.offlineStatus = value;
      }
    }

    /// <summary>
    /// Updated remote file list id, in case of sharing files.
    /// </summary>
    public int UpdatedRemoteFileListID
    {
      // Backed by remoteFileListID, which stays 0 until set. The getter returns whatever was last
      // stored.
      get { return this.remoteFileListID; }
      set { this.remoteFileListID = value; }
    }

    /// <summary>
    /// The struct fixes no unit for this value. It is stored as a plain long, and writers and
    /// readers must agree on a unit.
    /// </summary>
    public long ElapsedTime
    {
      get { return this.elapsedTime; }
      set { this.elapsedTime = value; }
    }
  }

  /// <summary>
  /// Contains the default backup options for the account [Fetched from the server], used as a comparison mechanism
  /// </summary>
  public struct DefaultBackupOptions
  {
    /// <summary>
    /// Some property names differ from BackupOptions: LogNetworkTransferEnabled against
    /// LogNetworkTransfer, and AccountUploadLimitUnixTime against AccountUploadLimitTime. The two
    /// throttling levels here also have only a single ThrottlingLevel there. Comparing the two
    /// structs therefore has to be written property by property, and neither struct defines a
    /// comparison with the other. Like BackupOptions, this is a value type, so every assignment
    /// copies it.
    /// </summary>
    private bool checkWhenBackup;
    private bool bLogNetworkTransferEnabled;
    private bool bIsCompatibilityCheckEnabled;
    private bool bIsStreamingLogEnabled;
    private int outputDestination;
    private int nCryptLib;
    private bool accountUploadLimitResetAut;
    private int accountUploadLimitRateValue;
    private int accountUploadLimitRateType;
    private int accountUploadLimitTimeValue;
    private int accountUploadLimitTimeType;
    /// <summary>
    /// This is an int, whereas BackupOptions.AccountUploadLimitTime is a long, so assigning that
    /// long here needs an explicit cast.
    /// </summary>
    private int accountUploadLimitUnixTime;
    private bool accountOpenFileBackupEnabled;
    /// <summary>
    /// There are two throttling levels here against the single ThrottlingLevel in BackupOptions.
    /// Neither struct defines how the two are turned into one.
    /// </summary>
    private int throttlingLevel_System;
    private int throttlingLevel_Network;

    /// <summary>
    /// Flag for enabling checks whwn backup
    /// </summary>
    public bool CheckWhenBackup
    {
      get
      {
        return this.checkWhenBackup;
      }
      set
      {
        this.checkWhenBackup = value;
      }
    }

    /// <summary>
    /// Flag for changing the output destination
    /// </summary>
    public int OutputDestination
    {
      get
      {
        return this.outputDestination;
      }
      set
      {
        this.outputDestination = value;
      }
    }

    /// <summary>
    /// Flag for enabling backup file versions
    /// </summary>
    public bool LogNetworkTransferEnabled
    {
      get { return this.bLogNetworkTransferEnabled; }
      set { this.bLogNetworkTransferEnabled = value; }
    }

    /// <summary>
    /// Flag for setting the level of compression
    /// </summary>
    public bool OfflinePreservedFilesVersionsBeforeRestoreEnabled
    {
      // A bool, stored in bIsCompatibilityCheckEnabled as it is in BackupOptions.
      get
      {
        return this.bIsCompatibilityCheckEnabled;
      }
      set
      {
        this.bIsCompatibilityCheckEnabled = value;
      }
    }

    /// <summary>
    /// Flag for enabling backup file versions
    /// </summary>
    public bool OnlinePreservedFilesVersionsBeforeRestoreEnabled
    {
      get { return this.bIsStreamingLogEnabled; }
      set { this.bIsStreamingLogEnabled = value; }
    }

    /// <summary>
    /// Type of encryption library algorithm to be used
    /// </summary>
    public int NCryptLib
    {
      get { return this.nCryptLib; }
      set { this.nCryptLib = value; }
    }

    /// <summary>
    /// Flag for enabling limitation of the upload size
    /// </summary>
    public bool AccountUploadLimitEnabled
    {
      get { return accountUploadLimitResetAut; }
      set { accountUploadLimitResetAut = value; }
    }

    /// <summary>
    /// Default limitation of upload size rate
    /// </summary>
    public int AccountUploadLimitRateValue
    {
      get
      {
        return this.accountUploadLimitRateValue;
      }
      set
      {
        this.accountUploadLimitRateValue = value;
      }
    }

    /// <summary>
    /// 
    /// Default limitation of upload size type(MB, GB)
    /// </summary>
    public int AccountUploadLimitRateType
    {
      get
      {
        return this.accountUploadLimitRateType;
      }
      set
      {
        this.accountUploadLimitRateType = value;
      }
    }

    /// <summary>
    /// Default time limitation of upload size
    /// </summary>
    public int AccountUploadLimitTimeValue
    {
      get
      {
        return this.accountUploadLimitTimeValue;
      }
      set
      {
        this.accountUploadLimitTimeValue = value;
      }
    }

    /// <summary>
    /// Default days limitation of upload size
    /// </summary>
    public int AccountUploadLimitTimeType
    {
      get
      {
        return this.accountUploadLimitTimeType;
      }
      set
      {
        this.accountUploadLimitTimeType = value;
      }
    }

    /// <summary>
    /// Default hours/minutes limitation of upload time
    /// </summary>
    public int AccountUploadLimitUnixTime
    {
      get
      {
        return this.accountUploadLimitUnixTime;
      }
      set
      {
        this.accountUploadLimitUnixTime = value;
      }
    }

    /// <summary>
    /// Flag for open file backup
    /// </summary>
    public bool AccountOpenFileBackupEnabled
    {
      get
      {
        return this.accountOpenFileBackupEnabled;
      }
      set
      {
        this.accountOpenFileBackupEnabled = value;
      }
    }

    /// <summary>
    /// Default thrpttling level for the system
    /// </summary>
    public int ThrottlingLevel_System
    {
      get
      {
        return this.throttlingLevel_System;
      }
      set
      {
        this.throttlingLevel_System = value;
      }
    }
    /// <summary>
    /// Default thrpttling level for the network
    /// </summary>
    public int ThrottlingLevel_Network
    {
      get
      {
        return this.throttlingLevel_Network;
      }
      set
      {
        this.throttlingLevel_Network = value;
      }
    }
  }

  /// <summary>
  /// Contains the specific backup application options
  /// </summary>
  public struct ApplicationOptions
  {
    /// <summary>
    /// authAttempts and delayTime default to 0. No unit for delayTime is fixed here, and a zero or
    /// negative attempt count is stored as given.
    /// </summary>
    private int authAttempts;
    private int delayTime;
    private bool verbose;
    private bool errorLog;
    private bool skipFedded;
    /// <summary>
    /// minPass, maxPass and maxSpace are decimal, the type of NumericUpDown.Value.
    /// VALSAFENStatusField uses NumericUpDown for the password-length and maximum-space controls, so
    /// their values fit here without conversion. Nothing here requires minPass to be no more than
    /// maxPass or either to be non-negative, and both default to 0.
    /// </summary>
    private decimal minPass;
    private decimal maxPass;
    private decimal maxSpace;
    
    /// <summary>
    /// backup unFettered items
    /// </summary>
    private int uploadBuffer;

    /// <summary>
    /// Flag for specifying to backup unfedded items
    /// </summary>
    public bool SkipFedded
    {
      get
      {
        return this.skipFedded;
      }
      set
      {
        this.skipFedded = value;
      }
    }

    /// <summary>
    /// backup unFettered items
    /// </summary>
    public int UploadBuffer
    {
      get
      {
        return this.uploadBuffer;
      }
      set
      {
        this.uploadBuffer = value;
      }
    }

    /// <summary>
    /// Specify authentication attempts
    /// </summary>
    public int AuthenticationAttempts
    {
      get
      {
        return this.authAttempts;
      }
      set
      {
        this.authAttempts = value;
      }
    }

    /// <summary>
    /// Specify delay between authentication attempts
    /// </summary>
    public int DelayTime
    {
      get
      {
        return this.delayTime;
      }
      set
      {
        this.delayTime = value;
      }
    }

    /// <summary>
    /// Controls the eror messages
    /// </summary>
    public bool VerboseErrorMessages
    {
      get
      {
        return this.verbose;
      }
      set
      {
        this.verbose = value;
      }
    }

    /// <summary>
    /// A plain bool with no other effect. It is separate from VerboseErrorMessages and from
    /// EventLogEnabled in BackupOptions.
    /// </summary>
    public bool ErrorLog
    {
      get
      {
        return errorLog;
      }
      set
      {
        errorLog = value;
      }
    }

    /// <summary>
    /// Specify the minimum allowed password length
    /// </summary>
    public decimal MinPasswordLength
    {
      get
      {
        return this.minPass;
      }
      set
      {
        this.minPass = value;
      }
    }

    /// <summary>
    /// Specify the max allowed password length
    /// </summary>
    public decimal MaxPasswordLength
    {
      get
      {
        return this.maxPass;
      }
      set
      {
        this.maxPass = value;
      }
    }

    /// <summary>
    /// Specify the maximum machine space
    /// </summary>
    public decimal MaxMachineSpace
    {
      get
      {
        return this.maxSpace;
      }
      set
      {
        this.maxSpace = value;
      }
    }
  }

  /// <summary>
  /// Contains all VALSAFENStatusField stuct members, members are used to write to the file [Used when overriding current settings]
  /// </summary>
	public struct VALSAFENStatusField
	{
    /// <summary>
    /// User login name [AdminName]
    /// </summary>
    public TextBox ClientUserField { get; set; }

    /// <summary>
    /// User login password [AdminPass]
    /// </summary>
    public TextBox ClientPassField { get; set; }

    /// <summary>
    /// Compression level [0..9]
    /// </summary>
    public ComboBox ClientCompress { get; set; }

    /// <summary>
    /// Enable/Disable secure files [NcryptLib]
    /// </summary>
    public CheckBox ClientNcryptCheck { get; set; }

    /// <summary>
    ///  Encryption algorithm type [Standard/Blowfish]
    /// </summary>
    public ComboBox ClientNCryptChoice { get; set; }

    /// <summary>
    /// Destionation path type [ServerBased/LocalDrive/NetworkShare]
    /// </summary>
    public ComboBox ClientDestination { get; set; }

    /// <summary>
    /// Destination path [FilrListPath]
    /// </summary>
    public TextBox ClientDestinationPath { get; set; }

    /// <summary>
    /// Enable inner buffer [mForceNoBuffers]
    /// </summary>
    public CheckBox ClientUploadBuffer { get; set; }

    /// <summary>
    /// Hold messages in the event logger [mExtMessages]
    /// </summary>
    public CheckBox ClientVerboseMessages { get; set; }

    /// <summary>
    /// Keep an error log in a file [mLogErrorStatus]
    /// </summary>
    public CheckBox ClientErrorLog { get; set; }

    /// <summary>
    /// Authentication retry attempts [AuthRetryNum]
    /// </summary>
    public NumericUpDown ClientAuthAttempts { get; set; }

    /// <summary>
    ///  Authentication delay between attempts [AuthRetryDelay]
    /// </summary>
    public NumericUpDown ClientDelayAttempts { get; set; }

    /// <summary>
    /// Enable/Disable backup unfedded items [AllowUnfedded]
    /// </summary>
    public CheckBox ClientAllowUnfedded { get; set; }

    /// <summary>
    /// Controls closing of the application [AllowClose]
    /// </summary>
    public CheckBox ClientAllowClose { get; set; }

    /// <summary>
    /// Controls the available path choices when restoring a file [AllowRestore]
    /// </summary>
    public CheckBox ClientAllowRestore { get; set; }

    /// <summary>
    ///  Minimum password length allowed [MinPwdLen]
    /// </summary>
    public NumericUpDown ClientMinPasswordCharacters { get; set; }

    /// <summary>
    /// Maximum password length allowed [MaxPwdLen]
    /// </summary>
    public NumericUpDown ClientMaxPasswordCharacters { get; set; }

    /// <summary>
    /// Enable/Disable client default backup path [AllowDefaultPath]
    /// </summary>
    public CheckBox ClientAllowDefaultPathChange { get; set; }

    /// <summary>
    /// Default backup path [DefaultBackupPath]
    /// </summary>
    public TextBox ClientDefaultBackupPath { get; set; }

    /// <summary>
    /// Enable/Disable change backup path [AllowBackupPathChange]
    /// </summary>    
    public CheckBox ClientAllowBackupPathChange { get; set; }

    /// <summary>
    /// Enable/Disable change user credentials [AllowChangeUserData]
    /// </summary>     
    public CheckBox ClientAllowChangeUserData { get; set; }
    
    /// <summary>
    /// Used as a comparison tool for enabling backup on first day [WhenBackupOnFirstDayEnabled]
    /// </summary>
    public bool TempBackupOnFirstDayEnabled { get; set; }

    /// <summary>
    /// Used as a comparison tool for enabling backup on last day [WhenBackupOnLastDayEnabled]
    /// </summary> 
    public bool TempBackupOnLastDayEnabled { get; set; }

    /// <summary>
    /// Maximum allowed space [MaxSpaceForBackup]
    /// </summary>
    public NumericUpDown ClientMaxSpaceAllowed { get; set; }

    /// <summary>
    /// Path for saving the AutoRecovery, UnsavedDocuments [AppDataCopyPath]
    /// </summary>     
    public TextBox ClientAppDataCopyPath { get; set; }

    /// <summary>
    /// Days to preserve [DelayPreviousFilesDeleteCountDays]
    /// </summary>     
    public NumericUpDown ClientPreFilesVersDelete { get; set; }

    /// <summary>
    /// Days to preserve pull down [DelayPreviousFilesDeleteCountDaysType]
    /// </summary>    
    public ComboBox ClientPreFilesVersDeleteType { get; set; }

    /// <summary>
    /// Enable / disable event log [mEnableLogFileStatus]
    /// </summary>     
    public CheckBox ClientEventLog { get; set; }

    /// <summary>
    /// Enable / disable auto update [AutomaticUpdate]
    /// </summary>     
    public CheckBox ClientAutoUpdate { get; set; }

    /// <summary>
    /// Enable / disable schedule retry when the computer went off [ScheduleRetry]
    /// </summary>     
    public CheckBox ClientRetryWhenFailed { get; set; }

    /// <summary>
    /// Start a blank screensaver on backup [mStartScreenSaver]
    /// </summary>     
    public NumericUpDown ClientScreenSaverType { get; set; }

    /// <summary>
    /// Enable / disable maximum retry attempts [MaximumRetryAtemptsEnabled]
    /// </summary>     
    public CheckBox ClientEnableMaxRetryAttempts { get; set; }

    /// <summary>
    /// Enable / disable backup on first day of every month [BackupOnFirstDayEnabled]
    /// </summary>     
    public CheckBox ClientBackupOnFirstDayEnabled { get; set; }

    /// <summary>
    /// Enable / disable backup on last day of every month [BackupOnLastDayEnabled]
    /// </summary>     
    public CheckBox ClientBackupOnLastDayEnabled { get; set; }

    /// <summary>
    /// Enable / disable check when backup [CheckWhenBackup]
    /// </summary>     
    public CheckBox ClientIsCompatibilityCheckEnabled { get; set; }

    /// <summary>
    /// Enable / disable allow non paid users to change preservation settings [AllowNotPaidUserChangeVersionPreservSettings]
    /// </summary>     
    public CheckBox ClientNotPaidUserChangeVersionPreservSettings { get; set; }

    /// <summary>
    /// Enable / disable upload limitation for the whole day [EnableDailyLimitForUploads]
    /// </summary>     
    public CheckBox ClientAccountUploadLimitEnabled { get; set; }

    /// <summary>
    /// Limitation of uploaded size [DailyLimitForUploads]
    /// </summary>     
    public NumericUpDown ClientDailyLimitForUploads { get; set; }

    /// <summary>
    /// Limitation of uploaded size type(MB, GB) [DailyLimitForUploadsType]
    /// </summary>     
    public ComboBox ClientDailyLimitForUploadsType { get; set; }

    /// <summary>
    /// Access uploaded size from time [OutOfHoursLimitForUploadsStartTime]
    /// </summary>     
    public NumericUpDown ClientOutOfHoursLimitForUploadsStartTime { get; set; }

    /// <summary>
    /// Access uploaded size to time [OutOfHoursLimitForUploadsFinalTime]
    /// </summary> 
    public NumericUpDown ClientOutOfHoursLimitForUploadsFinalTime { get; set; }

    /// <summary>
    /// Enable/Disable incrementel file updates [IncrementalFileUpdate]
    /// </summary>
    public CheckBox ClientIncrementalBackup { get; set; }

    /// <summary>
    /// Enable/Disable open file backup [OpenFileBackup]
    /// </summary>
    public CheckBox ClientOpenFileBackup { get; set; }

    /// <summary>
    /// Language 
    /// </summary>
    public ComboBox ClientComboLanguage { get; set; }

    /// <summary>
    /// Run once a day
    /// </summary>
    public CheckBox ClientForceDailyOnce { get; set; }

    /// <summary>
    /// Enable / disable backup on last day of every month [BackupOnLastDayEnabled]
    /// </summary>
    public CheckBox ClientBackupOnLastDayEnabled1 { get; set; }

  
    /// <summary>
    /// Enable / disable Multiple Time Schedules during the day [MultipleTimeScheduleEnabled]
    /// </summary> 
    public CheckBox MultipleTimeScheduleEnabled { get; set; }

    /// <summary>
    /// Enable / disable Running job forceDialy=0 option [FolderSizeTolerance]
    /// </summary> 
    public CheckBox RunningJob { get; set; }

    /// <summary>
    /// Enable / disable Running job forceDialy=0 option [FileSizeTolerance]
    /// </summary> 
    public CheckBox FileSize { get; set; }

    /// <summary>
    /// Folder Size Tolerance [FolderSizeTolerance]
    /// </summary> 
    public NumericUpDown ClientFolderSize { get; set; }

    /// <summary>
    /// File Size Tolerance [FileSizeTolerance]
    /// </summary> 
    public NumericUpDown ClientFileSize { get; set; }

    /// <summary>
    /// Enable/Disable Cross Server File Versions [AllowCrossServerFileVersions]
    /// </summary>
    public CheckBox ClientAllowCrossServerFileVersions { get; set; }

    /// <summary>
    /// Time of scheduling [ScheduleTime]
    /// </summary>
    public DateTimePicker ClientCmbScheduleTime { get; set; }

    /// <summary>
    /// Repeatable interval for the day [MultipleTimeScheduleForceMinutePeriod]
    /// </summary>
    public NumericUpDown FrmScheduleMinute { get; set; }

    /// <summary>
    /// Repeatable hour iterval for the day [MultipleTimeScheduleForceHourPeriod]
    /// </summary>
    public NumericUpDown FrmScheduleHour { get; set; }

    /// <summary>
    /// Times of scheduling [MultipleTimeScheduleForceHourPeriod]
    /// </summary>
    public NumericUpDown FrmScheduleTimes { get; set; }

    /// <summary>
    /// Enable / disable using asian languages in file names and paths [UseAsianLanguage]
    /// </summary>     
    public CheckBox ClientUseAsianLanguage { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [client use asian language forced].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [client use asian language forced]; otherwise, <c>false</c>.
    /// </value>
    public CheckBox ClientUseAsianLanguageForced { get; set; }

    /// <summary>
    /// Enable / disable using international languages in file names and paths [UseMultiLanguageNames]
    /// </summary>     
    public CheckBox ClientUseMultiLanguageName { get; set; }

    /// <summary>
    /// Enable / disable Log network transfer rates [LogNetworkTransfer]
    /// </summary>     
    public CheckBox ClientLogNetworkTransfer { get; set; }

    /// <summary>
    /// Enable / disable Compare settings file with web server [SettingsFileComparation]
    /// </summary>     
    public CheckBox ChkSettingsFileComparation { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [chk check hash without updating].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [chk check hash without updating]; otherwise, <c>false</c>.
    /// </value>
    public CheckBox ChkCheckHashWithoutUpdating { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [chk use local cache metadata].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [chk use local cache metadata]; otherwise, <c>false</c>.
    /// </value>
    public CheckBox ChkUseLocalCacheMetadata { get; set; }

    /// <summary>
    /// Enable Offline Systems [UseOfflineSystems]
    /// </summary>
    public CheckBox ChkUseOfflineSystems { get; set; }

    /// <summary>
    /// UseOfflineSystems Customer Configuration File Path [OfflineSystemsPath]
    /// </summary>
    public TextBox TxtOfflineSystemsPath { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [chk detect tweaked files].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [chk detect tweaked files]; otherwise, <c>false</c>.
    /// </value>
    public CheckBox ChkDetectTweakedFiles { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [check meta data integrity].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [check meta data integrity]; otherwise, <c>false</c>.
    /// </value>
    public CheckBox CheckMetaDataIntegrity { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [meta data update once per schedule].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [meta data update once per schedule]; otherwise, <c>false</c>.
    /// </value>
    public CheckBox MetaDataUpdateOncePerSchedule { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [meta data update once every period].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [meta data update once every period]; otherwise, <c>false</c>.
    /// </value>
    public CheckBox MetaDataUpdateOnceEveryPeriod { get; set; }

    /// <summary>
    /// Gets or sets value indication Meta data update once minute period value
    /// </summary>
    /// <value>
    /// Meta data update once minute period value
    /// </value>
    public NumericUpDown FrmMetaDataPeriodMinute { get; set; }

    /// <summary>
    /// Gets or sets value indicating Meta data update once one hour period value
    /// </summary>
    /// <value>
    /// Meta data update once per one hour period value
    /// </value>
    public NumericUpDown FrmMetaDataPeriodHour { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [enable cryptography or compression].
    /// false - only compression
    /// true - combine (cypher and compression)
    /// </summary>
    /// <value>
    ///   <c>true</c> if [enable cryptography or compression]; otherwise, <c>false</c>.
    /// </value>
    public CheckBox EncryptionCryptOrCompressType { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [calculate hash when backup].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [calculate hash when backup]; otherwise, <c>false</c>.
    /// </value>
    public CheckBox CalculateHashWhenBackup { get; set; }
	}

  /// <summary>
  /// Contains all VALSAFENPathFileName stuct members, members are used for validating paths and filenames
  /// </summary>
	public struct VALSAFENPathFileName
	{
    /// <summary>
    /// Request type code [Used for validating client response]
    /// </summary>
    public RequestCode RequestType { get; set; }

    /// <summary>
    /// Request file/path name
    /// </summary>
    public string Path { get; set; }

    /// <summary>
    /// Flag for calling the method recursively [Used for validating folder paths]
    /// </summary>
    public bool IsFolderPath { get; set; }

    /// <summary>
    /// Flag for calling the method recursively [Used for validating if the file/folder is fetching from tmp]
    /// </summary>
    public bool ScanTemp { get; set; }

    /// <summary>
    /// Flag for calling the method recursively [Used for validating file file paths]
    /// </summary>
    public bool IsFilePath { get; set; }
	}

  /// <summary>
  /// Contains all CalnoNo stuct members, store configuration information
  /// </summary>
  public struct CalnoNo
  {
    /// <summary>
    /// Active location for application config file
    /// </summary>
    public string ConfigFilePath { get; set; }

    /// <summary>
    /// Active location for application settings file [VALSAFENBackupSettings.dat]
    /// </summary>
    public string SettingsFilePath { get; set; }

    /// <summary>
    /// Active location for application data file [VALSAFENBackuProductData.dat]
    /// </summary>
    public string ProductDataFilePath { get; set; }
  }
}
