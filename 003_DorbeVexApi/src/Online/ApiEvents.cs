namespace DorbeVex.Api.Online
{
  using System.Runtime.InteropServices;
  /// <summary>
  /// Recovery error type enumeration
  /// </summary>
  [ComVisible(true)]
  public enum RecoveryErrorType
  {
    /// <summary>
    /// General error, not specified type. 
    /// </summary>
    General,

    /// <summary>
    /// Unknown error. Should not occur.
    /// </summary>
    Unknown,

    /// <summary>
    /// Error occurred while communicating with web service.
    /// </summary>
    WS,

    /// <summary>
    /// Error occurred while downloading files
    /// </summary>
    Download,

    /// <summary>
    /// Error while decrypting files
    /// </summary>
    Decrypt,

    /// <summary>
    /// Error while uncompressing files
    /// </summary>
    Uncompress,

    /// <summary>
    /// Error while merging files
    /// </summary>
    Merging,

    /// <summary>
    /// Error while clearing folder
    /// </summary>
    ClearFolder,

    /// <summary>
    /// Error on replacing file
    /// </summary>
    ReplaceFile
  }

  /// <summary>
  /// Recover result enumeration
  /// </summary>
  [ComVisible(true)]
  public enum RecoverResult
  {
    /// <summary>
    /// Recovery has completed successfully
    /// </summary>
    Successfully,

    /// <summary>
    /// Recovery is aborted by user
    /// </summary>
    Aborted,

    /// <summary>
    /// Recovery is failed due to fatal error
    /// </summary>
    FatalError,
  }

  /// <summary>
  /// Recovery item type enumeration
  /// </summary>
  [ComVisible(true)]
  public enum RecoveryItemType
  {
    /// <summary>
    /// Unknown type
    /// </summary>
    Unknown,

    /// <summary>
    /// Baseline item
    /// </summary>
    BaseLine,

    /// <summary>
    /// Incremental item
    /// </summary>
    Increment,

    /// <summary>
    /// One-file based backup item
    /// </summary>
    OneFile,
  }

  /// <summary>
  /// Recovery progress step
  /// </summary>
  [ComVisible(true)]
  public enum RecoveryProgressStep
  {
    /// <summary>
    /// Work with web service
    /// </summary>
    WorkWS,

    /// <summary>
    /// Downloading
    /// </summary>
    DownloadItem,

    /// <summary>
    /// Decrypting
    /// </summary>
    DecryptItem,

    /// <summary>
    /// Uncompressing
    /// </summary>
    UncompressItem,

    /// <summary>
    /// Merging (baseline + increments or incremental chain)
    /// </summary>
    MergingBaseIncrementItem,

    /// <summary>
    /// Replacing file after recovery
    /// </summary>
    ReplaceItem,
  }
}

namespace DorbeVex.Api.Online.Recover
{
  using System;
  using System.Runtime.InteropServices;
  using DorbeVex.Api.Online;

  /// <summary>
  /// Interface for recovery events
  /// </summary>
  [Guid("571705f2-0509-11e0-B88E-001D60AF2322"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), ComVisible(true)]
  public interface IOnlineRecoveryEvents
  {
    /// <summary>
    /// On recovery error
    /// </summary>
    /// <param name="errorType">Type of the error</param>
    /// <param name="errorMessage">General recovery error message</param>
    [DispId(1)]
    void RecoveryError(RecoveryErrorType errorType, string errorMessage);

    /// <summary>
    /// On recovery item start
    /// </summary>
    /// <param name="key">key (unique ID) for recovery item</param>
    /// <param name="fileName">file being recovered</param>
    /// <param name="version">version (for incremental items - revision) of recovery item</param>
    /// <param name="size">size of recovery item (full file, increment does not affect this value)</param>
    /// <param name="designationFolder">recovery designation (folder to put recovered files)</param>
    /// <param name="itemProcessed">recovery items processed</param>
    /// <param name="itemTotal">number of recovery items in queue</param>
    [DispId(2)]
    void RecoveryItemStart(string key, string fileName, int version, long size, string designationFolder, int itemProcessed, int itemTotal);

    /// <summary>
    /// On recovery item success
    /// </summary>
    /// <param name="key">key (unique ID) for recovery item</param>
    /// <param name="fileName">file being recovered</param>
    /// <param name="version">version (for incremental items - revision) of recovery item</param>
    /// <param name="size">size of recovery item (full file, increment does not affect this value)</param>
    /// <param name="designationFolder">recovery designation (folder to put recovered files)</param>
    /// <param name="itemProcessed">recovery items processed</param>
    /// <param name="itemTotal">number of recovery items in queue</param>
    [DispId(3)]
    void RecoveryItemSuccess(string key, string fileName, int version, long size, string designationFolder, int itemProcessed, int itemTotal);

    /// <summary>
    /// On recovery progress
    /// </summary>
    /// <param name="step">step on which recovery progress is reported</param>
    /// <param name="itemType">type of item being recovery</param>
    /// <param name="byteProcessed">number of bytes (files and folders) processed</param>
    /// <param name="byteTotal">total number of bytes (files and folders) for the current item</param>
    /// <param name="stepProcessed">number of steps processed</param>
    /// <param name="stepTotal">number of steps for the current item</param>
    [DispId(4)]
    void RecoveryProgress(RecoveryProgressStep step, RecoveryItemType itemType, long byteProcessed, long byteTotal, int stepProcessed, int stepTotal);

    /// <summary>
    /// On recovery finish
    /// </summary>
    /// <param name="result">result</param>
    [DispId(5)]
    void Finish(RecoverResult result);
  }

  /// <summary>
  /// Properties used to filter recovery statistics
  /// </summary>
  [Guid("571705f4-0509-11e0-B88E-001D60AF2322"), InterfaceType(ComInterfaceType.InterfaceIsDual), ComVisible(true)]
  public interface IOnlineRecoveryProperties
  {
    /// <summary>
    /// Condition to filter items
    /// </summary>
    string Condition { get; set; }

    /// <summary>
    /// Size of item to filter
    /// </summary>
    int SizeKB { get; set; }

    /// <summary>
    /// Extensions of items to filter
    /// </summary>
    string Extension { get; set; }

    /// <summary>
    /// Name of items to filter
    /// </summary>
    string FileNameTemplate { get; set; }

    /// <summary>
    /// Date of backup which is taken into account when special version of backup set is needed
    /// </summary>
    DateTime BackupDate { get; set; }
  }

  /// <summary>
  /// Interface describing item in Recover API
  /// </summary>
  [Guid("571705f6-0509-11e0-B88E-001D60AF2322"), InterfaceType(ComInterfaceType.InterfaceIsDual), ComVisible(true)]
  public interface IRecoveryFileInfo
  {
    /// <summary>
    /// File Version ID
    /// </summary>
    int FileVersionID { get; set; }

    /// <summary>
    /// System Name
    /// </summary>
    string SystemName { get; set; }

    /// <summary>
    /// Path of file to recover
    /// </summary>
    string FilePath { get; set; }
  }
}
