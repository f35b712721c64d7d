namespace DorbeVex.Api.Online.Backup
{
  using System.Runtime.InteropServices;
  using System;
  using System.ComponentModel;
  using DorbeVex.Api;
  using DorbeVex.Api.Online;

  /// <summary>
  /// Backup API
  /// </summary>
  [ComVisible(true), Guid("571705EB-0509-11e0-B88E-001D60AF2322"), InterfaceType(ComInterfaceType.InterfaceIsDual)] 
  public interface IOnlineBackupApi
  {
    /// <summary>
    /// Authenticates user on server by username and password
    /// </summary>
    /// <param name="username">Username or License Key for free trial user account. License Key can be 12-16 characters.</param>
    /// <param name="password">Password or empty string (but not null) for free trial user account.</param>
    /// <returns></returns>
    [Description("Authenticates user")]
    [Category("Appearance")]
    ResultCode Login(string username, string password);

    /// <summary>
    /// Logouts user
    /// </summary>
    /// <returns></returns>
    [Description("Performs user logout")]
    [Category("Appearance")]
    ResultCode Logout();

    /// <summary>
    /// Sets up proxy settings
    /// </summary>
    /// <param name="enableProxy">specifies if proxy is used</param>
    /// <param name="address">address of proxy server</param>
    /// <param name="port">port number of proxy server</param>
    /// <param name="username">proxy username</param>
    /// <param name="password">proxy password</param>
    /// <returns></returns>
    [Description("Sets up proxy settings")]
    [Category("Appearance")]
    ResultCode SetProxySettings(bool enableProxy, string address, int port, string username, string password);

    /// <summary>
    /// Adds files and folders for protection
    /// </summary>
    /// <param name="filesList">list of files</param>
    /// <param name="folderList">list of folders</param>
    /// <param name="errorFiles">list of files that are not accessible (in case if failed with error ResultCode.FileOrFolderDoesNotExistOrAccessDenied)</param>
    /// <param name="errorFolders">list of folders that are not accessible (in case if failed with error ResultCode.FileOrFolderDoesNotExistOrAccessDenied)</param>
    /// <description>Error folders will contains folders that do not exist as well as folders that access to were denied.</description>
    /// <returns></returns>
    [Description("Adds files or folders for protection")]
    [Category("Appearance")]
    ResultCode ProtectFilesOrFolders(string[] filesList, string[] folderList, out string[] errorFiles, out string[] errorFolders);

    /// <summary>
    /// Performs backup
    /// </summary>
    /// <returns></returns>
    [Description("Runs online backup procedure")]
    [Category("Appearance")]
    ResultCode RunOnlineBackup();

    /// <summary>
    /// Sets up properties for online backup
    /// </summary>
    /// <param name="properties">Properties</param>
    /// <returns></returns>
    [Description("Sets properties for online backup")]
    [Category("Appearance")]
    ResultCode SetOnlineBackupProperties(OnlineBackupProperties properties);

    /// <summary>
    /// Sets scanner settings for the specified user
    /// </summary>
    /// <param name="scanSettings">0 - auto scan mode, 1 - scan all settings</param>
    /// <returns></returns>
    [Description("Sets scanner settings for the specified user")]
    [Category("Appearance")]
    ResultCode SetScanSettings(int scanSettings);

    /// <summary>
    /// Sets culture to the application. Use one of cultures returned by GetAvailableCultures
    /// </summary>
    /// <param name="culture"></param>
    /// <returns></returns>
    [Description("Sets culture to the application. Use one of cultures returned by GetAvailableCultures")]
    ResultCode SetCulture(string culture);
    
    /// <summary>
    /// Gets current culture
    /// </summary>
    /// <param name="culture"></param>
    /// <returns></returns>
    [Description("Gets current culture")]
    ResultCode GetCulture(out string culture);
    
    /// <summary>
    /// Gets a list of available cultures
    /// </summary>
    /// <param name="cultures"></param>
    /// <returns></returns>
    [Description("Gets a list of available cultures")]
    ResultCode GetAvailableCultures(out string[] cultures);

    /// <summary>
    /// Change the VALSAFEN client in the new environment
    /// </summary>
    /// <param name="envName">Target enviroment name</param>
    /// <returns></returns>
    [Description("Changes environment")]
    ResultCode ChangeEnvironment(string envName);
  }

  /// <summary>
  /// Interface for online backup progress indication
  /// </summary>
  [ComVisible(true), Guid("571705ED-0509-11e0-B88E-001D60AF2322"), InterfaceType(ComInterfaceType.InterfaceIsDual)] 
  public interface IOnlineBackupDetails
  {
    /// <summary>
    /// Specifies files processed
    /// </summary>
    int FilesProcessed {get; set;}

    /// <summary>
    /// Specifies files in the current step
    /// </summary>
    int FilesTotal {get; set;}

    /// <summary>
    /// Specifies the number of files in the backup
    /// </summary>
    int FilesInBackup {get; set;}

    /// <summary>
    /// Specifies confirmed (verified) files
    /// </summary>
    int FilesConfirmed {get; set;}

    /// <summary>
    /// Specifies the file that just been processed
    /// </summary>
    string CurrentFileProcessed {get; set;}

    /// <summary>
    /// Specifies processing step name
    /// </summary>
    string ProcessingStep {get; set;}

    /// <summary>
    /// Specifies the file name (full path) of the package that just been sent to server
    /// </summary>
    string CurrentPackageTransferred {get; set; }

    /// <summary>
    /// Specifies the file size of the package that just been sent to server
    /// </summary>
    long SizeOfCurrentPackage { get; set; }

    /// <summary>
    /// Specifies the amount of data that has been transferred to server
    /// </summary>
    long KBytesOfCurrentPackageTrasferred { get; set; }
  }

  /// <summary>
  /// Interface for properties used during backup
  /// </summary>
  [ComVisible(true), Guid("571705ef-0509-11e0-B88E-001D60AF2322"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IOnlineBackupProperties
  {
    /// <summary>
    /// Specifies connection speed
    /// </summary>
    int ConnectionSpeed {get; set;}

    /// <summary>
    /// Specifies email address for backup reports
    /// </summary>
    string ReportsEmailAddress {get; set;}

    /// <summary>
    /// Specifies if email reporting is enabled
    /// </summary>
    bool SendEmailReport { get; set; }

    /// <summary>
    /// File Type Filter State
    /// </summary>
    FileTypeFilterState FileTypeFilterState { get; set; } 

    /// <summary>
    /// Custom file type file name extensions
    /// </summary>
    string FileTypeFilterExtensions { get; set; } 
  }
}
