namespace DorbeVex.Api.Online.Recover
{
  using System;
  using System.ComponentModel;
  using System.Runtime.InteropServices;
  using DorbeVex.Api;
  /// <summary>
  /// Main API interface
  /// </summary>
  [Guid("571705f1-0509-11e0-B88E-001D60AF2322"), InterfaceType(ComInterfaceType.InterfaceIsDual), ComVisible(true)]
  public interface IOnlineRecoveryApi
  {
    /// <summary>
    /// Login to account
    /// </summary>
    /// <param name="username">User Name</param>
    /// <param name="password">Password</param>
    /// <returns></returns>
    [Description("Authenticates user")]
    [Category("Appearance")]
    ResultCode Login(string username, string password);


    /// <summary>
    /// Performs user logout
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
    /// Gets proxy settings
    /// </summary>
    /// <param name="enableProxy">specifies if proxy is used</param>
    /// <param name="address">address of proxy server</param>
    /// <param name="port">port number of proxy server</param>
    /// <param name="username">proxy username</param>
    /// <param name="password">proxy password</param>
    /// <returns></returns>
    [Description("Gets proxy settings")]
    [Category("Appearance")]
    ResultCode GetProxySettings(out bool enableProxy, out string address, out int port, out string username, out string password);
    
    /// <summary>
    /// Starts refreshing recovery data from server
    /// </summary>
    /// <returns></returns>
    [Description("Starts refreshing recovery data from server")]
    [Category("Appearance")]
    ResultCode RefreshRecoveryCache();
    
    /// <summary>
    /// Cancells the process of refreshing recovery data from server
    /// </summary>
    /// <returns></returns>
    [Description("Cancels the process of refreshing recovery data from server")]
    [Category("Appearance")]
    ResultCode CancelRefreshRecoveryCache();

    /// <summary>
    /// Get systems for which user has performed backups
    /// </summary>
    /// <param name="systemsList">systems for which user has performed backups</param>
    /// <returns></returns>
    [Description("Gets systems for which user has performed backups")]
    [Category("Appearance")]
    ResultCode GetSystems(out string[] systemsList);

    /// <summary>
    /// Gets the list of items, stored at given user system
    /// </summary>
    /// <param name="systemName">system name</param>
    /// <param name="useFilter">if filter is used</param>
    /// <param name="recoveryItemList">list of items, stored at given user name on system systemNameOrMACAddress</param>
    /// <param name="properties">recovery filtering properties (Condition and BackupDate properties are used as emplementation is now)</param>
    /// <returns></returns>
    [Description("Gets the list of items, stored at given user system")]
    [Category("Appearance")]
    ResultCode GetRecoveryItemsForSystem(string systemName, bool useFilter, out string[] recoveryItemList, OnlineRecoveryProperties properties);
    
    /// <summary>
    /// Gets given file version information
    /// </summary>
    /// <param name="filePath">path to file on backup systems</param>
    /// <param name="systemName">system name</param>
    /// <param name="fileVersions">list of available files versions</param>
    /// <returns></returns>
    [Description("Gets given file version information")]
    [Category("Appearance")]
    ResultCode GetFileVersionInfo(string filePath, string systemName, out FileVersion[] fileVersions);

    /// <summary>
    /// Starts recovery process for given items
    /// </summary>
    /// <param name="filesList">list of files to recover</param>
    /// <param name="foldersList">list of folder to recover</param>
    /// <param name="recoveryPath">recovery path</param>
    /// <param name="includeOriginalPath">includes or exclude original path during recovery (if includeOriginalPath=true, recoveryPath + Path without system name is used)</param>
    /// <returns></returns>
    [Description("Starts recovery process for given items")]
    [Category("Appearance")]
    ResultCode RecoverFilesOrFolders(RecoveryFileInfo[] filesList, string[] foldersList, string recoveryPath, bool includeOriginalPath);
  }
}
