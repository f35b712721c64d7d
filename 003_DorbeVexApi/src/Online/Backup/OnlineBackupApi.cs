namespace DorbeVex.Api.Online.Backup
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Runtime.InteropServices;

  using Operations.Logger;

  using VALSAFEN.Client.Core.AccountManagement.User;
  using VALSAFEN.Client.Core.Init;
  using VALSAFEN.Client.Core.Settings;

  [ComVisible(true), Guid("571705ee-0509-11e0-b88e-001d60af2322"), ClassInterface(ClassInterfaceType.None)]
  public class OnlineBackupDetails : IOnlineBackupDetails
  {
    private int filesProcessed;
    private int filesTotal;
    private int filesInBackup;
    private int filesConfirmed;
    private string currentFileProcessed;
    private string processingStep;
    private string currentPackageTransferred;
    private long sizeOfCurrentPackage;
    private long kBytesOfCurrentPackageTrasferred;

    public int FilesProcessed
    {
      get
      {
        return filesProcessed;
      }
      set
      {
        this.filesProcessed = value;
      }
    }

    public int FilesTotal
    {
      get
      {
        return this.filesTotal;
      }
      set
      {
        this.filesTotal = value;
      }
    }

    public int FilesInBackup
    {
      get
      {
        return this.filesInBackup;
      }
      set
      {
        this.filesInBackup = value;
      }
    }

    public int FilesConfirmed
    {
      get
      {
        return this.filesConfirmed;
      }
      set
      {
        this.filesConfirmed = value;
      }
    }

    public string CurrentFileProcessed
    {
      get
      {
        return this.currentFileProcessed;
      }
      set
      {
        this.currentFileProcessed = value;
      }
    }

    public string ProcessingStep
    {
      get
      {
        return this.processingStep;
      }
      set
      {
        this.processingStep = value;
      }
    }

    public string CurrentPackageTransferred
    {
      get
      {
        return this.currentPackageTransferred;
      }
      set
      {
        this.currentPackageTransferred = value;
      }
    }

    public long SizeOfCurrentPackage
    {
      get
      {
        return this.sizeOfCurrentPackage;
      }
      set
      {
        this.sizeOfCurrentPackage = value;
      }
    }

    public long KBytesOfCurrentPackageTrasferred
    {
      get
      {
        return this.kBytesOfCurrentPackageTrasferred;
      }

      set
      {
        this.kBytesOfCurrentPackageTrasferred = value;
      }
    }
  }

  [ComVisible(true), Guid("571705f0-0509-11e0-b88e-001d60af2322"), ClassInterface(ClassInterfaceType.None)]
  public class OnlineBackupProperties : IOnlineBackupProperties
  {
    public int ConnectionSpeed { get; set; }

    public string ReportsEmailAddress { get; set; }

    public bool SendEmailReport { get; set; }

    public FileTypeFilterState FileTypeFilterState { get; set; }

    public string FileTypeFilterExtensions { get; set; }
  }

  [ComVisible(true), Guid("571705ec-0509-11e0-b88e-001d60af2322"), ClassInterface(ClassInterfaceType.None)]
  public class OnlineBackupApi : IOnlineBackupApi
  {
    #region Fields

    private readonly ClientAPI clientApi;
    private readonly ILog log;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="OnlineBackupApi"/> class.
    /// </summary>
    public OnlineBackupApi()
    {
      Design.Mode = false;

      // Same setup order as the recovery API: logger first, then database, web, proxy and finally
      // the ClientAPI.
      Bootstrapper.SetupLogger(null);
      log = Context.I.LogManager.GetLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
      Bootstrapper.SetupDatabase();
      Bootstrapper.SetupWeb();
      InternetSettings.Instance.ApplyProxy();
      this.clientApi = new ClientAPI();
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// Login with specified credentials.
    /// </summary>
    /// <param name="username">The username.</param>
    /// <param name="password">The password.</param>
    /// <returns>Result</returns>
    public ResultCode Login(string username, string password)
    {
      // Unlike the recovery API, this does not check for an existing session and reuses the same
      // ClientAPI instance.
      var info = this.clientApi.Authenticate(username, password);
      log.Info("Login - [{0}]", info);

      return info;
    }

    /// <summary>
    /// Logouts this instance.
    /// </summary>
    /// <returns>Result</returns>
    public ResultCode Logout()
    {
      var info = this.clientApi.Logout();
      log.Info("Logout - [{0}]", info);

      return info;
    }

    /// <summary>
    /// Setups the proxy settings.
    /// </summary>
    /// <param name="enableProxy">if set to <c>true</c> [enable proxy].</param>
    /// <param name="address">The address.</param>
    /// <param name="port">The port.</param>
    /// <param name="username">The username.</param>
    /// <param name="password">The password.</param>
    /// <returns>Result</returns>
    public ResultCode SetProxySettings(bool enableProxy, string address, int port, string username, string password)
    {
      var info = this.clientApi.SetProxySettings(enableProxy, address, port, username, password) ? ResultCode.Success : ResultCode.UnexpectedError;
      // The log label reads Logout even though this logs the proxy result; a false from the client
      // maps to UnexpectedError (the general error code; ResultCode has no GeneralError).
      log.Info("Logout - [{0}]", info);

      return info;
    }

    /// <summary>
    /// Backups the files or folders.
    /// </summary>
    /// <param name="filesList">The files list.</param>
    /// <param name="folderList">The folder list.</param>
    /// <param name="errorFiles">The error files.</param>
    /// <param name="errorFolders">The error folders.</param>
    /// <returns>
    /// Result
    /// </returns>
    public ResultCode ProtectFilesOrFolders(string[] filesList, string[] folderList, out string[] errorFiles, out string[] errorFolders)
    {
      // Out arrays stay null when there are no errors of that kind, so callers must check for null
      // before reading them.
      errorFiles = null;
      errorFolders = null;

      if (!this.Authenticated)
      {
        log.Info("ProtectFileOrFolder(string[] filesList, string[] folderList) = ResultCode.UserNotAuthenticated");
        return ResultCode.UserNotAuthenticated;
      }

      try
      {
        // Only both lists being null counts as nothing to protect; two empty arrays go on and get
        // saved as empty lists.
        if (filesList == null && folderList == null)
        {
          return ResultCode.NothingToProtect;
        }

        var filesListedByUser = new List<string>();
        if (filesList != null)
          filesListedByUser.AddRange(filesList);

        var foldersListedByUser = new List<string>();
        var errorFoldersDueTopOfTemplateDoesNotExist = new List<string>();
        var foldersCorrespondingToUserTemplats = new List<string>();
        List<string> errorFilesList;
        List<string> errorFoldersList;
        if (folderList != null)
        {
          foreach (var folder in folderList)
          {
            // Entries starting with % are profile templates such as %Desktop%; they are resolved
            // to real paths and checked separately from plain folders.
            if (folder.StartsWith("%") == true)//we have user profile folders
            {
              var locatedPath = GetPathFromEnvVariable(folder);
              if (!string.IsNullOrEmpty(locatedPath))
              {
                foldersCorrespondingToUserTemplats.Add(locatedPath);
              }
              else
              {
                // An empty result means the template could not be resolved; it is reported with
                // the error folders and fails the request.
                errorFoldersDueTopOfTemplateDoesNotExist.Add(folder);
              }
            }
            else
            {
              foldersListedByUser.Add(folder);//not sure of the need, all other functions use folderlist only
            }
          }
        }

        //Check what exists and what doesnt. If sth not there, add to client side error list.
        if (!this.ItemsExistAndAccessible(filesListedByUser, foldersListedByUser, foldersCorrespondingToUserTemplats, out errorFilesList, out errorFoldersList)
            || errorFoldersDueTopOfTemplateDoesNotExist.Count != 0)
        {
          if (errorFilesList.Count != 0)
          {
            errorFiles = new string[errorFilesList.Count];
            errorFilesList.CopyTo(errorFiles, 0);
          }

          // Unresolved templates are added only on the failure path, after the existence check has
          // run.
          errorFoldersList.AddRange(errorFoldersDueTopOfTemplateDoesNotExist);

          if (errorFoldersList.Count != 0)
          {
            errorFolders = new string[errorFoldersList.Count];
            errorFoldersList.CopyTo(errorFolders, 0);
          }

          return ResultCode.FileOrFolderDoesNotExistOrAccessDenied;
        }

        // Resolved template folders are merged into the plain folders only after every item passed
        // the check, so one list is saved per login.
        foldersListedByUser.AddRange(foldersCorrespondingToUserTemplats);
        VALSAFEN.Client.Core.DB.Repositories.OnlineBackupRepository.Save(Account.Login, filesListedByUser, foldersListedByUser);

        return ResultCode.Success;
      }
      catch (Exception error)
      {
        log.Error(error, "ProtectFileOrFolder(string[] filesList, string[] folderList) = ResultCode.UnexpectedError");
        return ResultCode.UnexpectedError;
      }
    }

    /// <summary>
    /// Converts the env variables into a system useful file path. E.g. %UserProfile%/Desktop will be converted into
    /// C:/Users/Usersname/Desktop
    /// </summary>
    /// <param name="templateUserPath">Env variable path to be converted</param>
    /// <returns>
    /// The output path
    /// </returns>
    private string GetPathFromEnvVariable(string templateUserPath)
    {
      // Returns an empty string on any failure, which the caller treats as an unresolved template.
      var outputPath = string.Empty;

      try
      {
        var indexOfFirstPercent = templateUserPath.IndexOf('%');
        // With only one % the second search returns -1 and Substring throws, which ends up as an
        // empty result.
        var indexOfSecounfPercent = templateUserPath.IndexOf('%', indexOfFirstPercent + 1);

        var stripedUserPath = templateUserPath.Substring(indexOfFirstPercent + 1,
           indexOfSecounfPercent - indexOfFirstPercent - 1);

        var systemPathFromEnv = Environment.GetEnvironmentVariable("USERPROFILE");

        var userName = Environment.GetEnvironmentVariable("USERNAME");
        // Builds the folder by swapping the user name inside USERPROFILE for the template name.
        // For example, with USERPROFILE C:\Users\ann, USERNAME ann and template %Desktop%, the
        // first step gives C:\Users\Desktop.
        systemPathFromEnv = systemPathFromEnv.Replace(userName, stripedUserPath);

        // The %name% token is then replaced by that path, so %Desktop%\x becomes
        // C:\Users\Desktop\x.
        outputPath = templateUserPath.Replace("%" + stripedUserPath + "%", systemPathFromEnv);
      }
      catch (Exception ex)
      {
        SysLog.Error(ex, "Could not extract path from env variable path: {0}", templateUserPath);
      }

      return outputPath;
    }

    /// <summary>
    /// Backups the specified files.
    /// </summary>
    /// <returns>Result</returns>
    public ResultCode RunOnlineBackup()
    {
      var info = this.clientApi.RunOnlineBackup();
      log.Info(info);

      return info;
    }

    /// <summary>
    /// Sets the online backup properties.
    /// </summary>
    /// <param name="properties">The properties.</param>
    /// <returns>Result</returns>
    public ResultCode SetOnlineBackupProperties(OnlineBackupProperties properties)
    {
      if (!this.Authenticated)
      {
        return ResultCode.UserNotAuthenticated;
      }

      try
      {
        // The properties are not applied; any authenticated call returns Success.
        return ResultCode.Success;
      }
      catch (InvalidCastException error)
      {
        log.Error(error);
        return ResultCode.InvalidInputParameters;
      }
      catch (Exception error)
      {
        log.Error(error);
        return ResultCode.UnexpectedError;
      }
    }

    /// <summary>
    /// Sets the scans settings.
    /// </summary>
    /// <param name="scanSettings">The scan settings.</param>
    /// <returns>Result</returns>
    public ResultCode SetScanSettings(int scanSettings)
    {
      return this.clientApi.SetScanSettings(scanSettings);
    }

    /// <summary>
    /// Sets the culture.
    /// </summary>
    /// <param name="culture">The culture.</param>
    /// <returns>Result</returns>
    public ResultCode SetCulture(string culture)
    {
      return this.clientApi.SetCulture(culture);
    }

    /// <summary>
    /// Gets the culture.
    /// </summary>
    /// <param name="culture">The culture.</param>
    /// <returns>Result</returns>
    public ResultCode GetCulture(out string culture)
    {
      return this.clientApi.GetCulture(out culture);
    }

    /// <summary>
    /// Gets the available cultures.
    /// </summary>
    /// <param name="cultures">Cultures.</param>
    /// <returns>Result</returns>
    public ResultCode GetAvailableCultures(out string[] cultures)
    {
      return this.clientApi.GetAvailableCultures(out cultures);
    }

    public ResultCode ChangeEnvironment(string envName)
    {
      return this.clientApi.ChangeEnvironment(envName);
    }

    /// <summary>
    /// Checks if files and folders exist.
    /// </summary>
    /// <param name="files">The files. Have to be full path and filename. </param>
    /// <param name="folders">The folders.Have to be full path and filename</param>
    /// <param name="errorFiles">The error files.</param>
    /// <param name="errorFolders">The error folders.</param>
    /// <returns></returns>
    private bool ItemsExistAndAccessible(List<string> files, List<string> folders, List<string> userFolders, out List<string> errorFiles, out List<string> errorFolders)
    {
      // Both error lists are always created, even when a general exception returns false, so the
      // caller can read their Count.
      errorFiles = new List<string>();
      errorFolders = new List<string>();

      var resultStatus = true;

      try
      {
        foreach (var file in files)
        {
          // File.Exists returns false for missing files and also for paths it cannot read, so both
          // land in the error list.
          if (!File.Exists(file))
          {
            resultStatus = false;
            errorFiles.Add(file);
          }
        }


        var allFolders = new List<string>();
        allFolders.AddRange(folders);
        allFolders.AddRange(userFolders);

        foreach (var folder in allFolders)
        {
          try
          {
            // Listing the files proves the folder exists and can be read; the result itself is not
            // used.
            Directory.GetFiles(folder);
          }
          catch (UnauthorizedAccessException exception)
          {
            // Access denied on a resolved template folder is accepted because it still shows the
            // folder exists; only plain folders fail.
            if (!userFolders.Contains(folder))
            {
              errorFolders.Add(folder);
              this.log.Error(exception, "Directory cannot be accessed");//catch needed for userFolders to evaluate their presence
              resultStatus = false;
            }
          }
          catch (DirectoryNotFoundException exception)
          {
            errorFolders.Add(folder);
            this.log.Error(exception, "Folder not found");
            resultStatus = false;
          }
        }
      }
      catch (Exception error)
      {
        this.log.Error(error, "General exception occured while checking files and folders for protection");
        return false;
      }

      return resultStatus;
    }

    #endregion Methods

    #region Properties

    /// <summary>
    /// Gets the account.
    /// </summary>
    private Account Account
    {
      get { return clientApi.Account; }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="OnlineBackupApi"/> is authenticated.
    /// </summary>
    private bool Authenticated
    {
      get
      {
        return clientApi.Authenticated;
      }
    }

    #endregion Properties
  }
}
