namespace DorbeVex.Api
{
  using System;
  using System.Globalization;
  using System.IO;
  using System.Linq;

  using VALSAFEN.Client.Core;
  using VALSAFEN.Client.Core.AccountManagement.User;
  using VALSAFEN.Client.Core.DB.Repositories;
  using VALSAFEN.Client.Core.Exceptions;
  using VALSAFEN.Client.Core.Localization;
  using VALSAFEN.Client.Core.Schedule;
  using VALSAFEN.Client.Core.Settings;
  using VALSAFEN.Client.Core.Tools;
  using VALSAFEN.Contracts.Pelnotia.UserAccount;
  using DorbeVex.ObraLio.Contracts;

  /// <summary>
  /// The client core behind the COM APIs (OnlineBackupApi, OnlineRecoveryApi): one signed-in
  /// account per instance, sign-in and its refusals mapped to ResultCode, proxy, scan mode,
  /// culture and environment settings, and the start of an online backup through the upload
  /// agent, as the client's own "backup now" starts it. Written from its callers.
  /// </summary>
  public class ClientAPI
  {
    public Account Account { get; private set; }

    public bool Authenticated
    {
      get { return Account != null; }
    }

    public ResultCode Authenticate(string username, string password)
    {
      if (string.IsNullOrEmpty(username) || password == null)
        return ResultCode.InvalidInputParameters;

      try
      {
        Account = Global.AuthServiceFactory.Create().Auth(new Credentials { Login = username, Password = password }, null, null);
        return ResultCode.Success;
      }
      catch (AuthException error)
      {
        SysLog.Error(error, "Authenticate [{0}]", username);
        switch (error.AccountStatus)
        {
          case UserAccountStatus.Expired:
            return ResultCode.AccountExpired;
          case UserAccountStatus.Inactive:
            return ResultCode.AccountInactive;
          case UserAccountStatus.Locked:
            return ResultCode.AccountLocked;
          case UserAccountStatus.Suspended:
            return ResultCode.AccountSuspended;
          case UserAccountStatus.Cancelled:
            return ResultCode.AccountDisabled;
          default:
            return ResultCode.WrongLoginOrPassword;
        }
      }
      catch (System.Net.WebException error)
      {
        SysLog.Error(error, "Authenticate [{0}]", username);
        return ResultCode.NoInternetConnection;
      }
      catch (Exception error)
      {
        SysLog.Error(error, "Authenticate [{0}]", username);
        return ResultCode.LoginServerError;
      }
    }

    public ResultCode Logout()
    {
      if (!Authenticated)
        return ResultCode.UserNotAuthenticated;

      if (Global.Account == Account)
        Global.Account = null;
      Account = null;
      return ResultCode.Success;
    }

    public bool SetProxySettings(bool enableProxy, string address, int port, string username, string password)
    {
      try
      {
        var settings = InternetSettings.Instance;
        settings.ProxyEnable = enableProxy;
        settings.Address = address;
        settings.Port = port;
        settings.User = username;
        settings.Password = password;
        settings.Save();
        InternetSettings.Reload();
        InternetSettings.Instance.ApplyProxy();
        return true;
      }
      catch (Exception error)
      {
        SysLog.Error(error, "SetProxySettings");
        return false;
      }
    }

    public bool GetProxySettings(out bool enableProxy, out string address, out int port, out string username, out string password)
    {
      try
      {
        var settings = InternetSettings.Instance;
        enableProxy = settings.ProxyEnable;
        address = settings.Address;
        port = settings.Port;
        username = settings.User;
        password = settings.Password;
        return true;
      }
      catch (Exception error)
      {
        SysLog.Error(error, "GetProxySettings");
        enableProxy = false;
        address = username = password = null;
        port = 0;
        return false;
      }
    }

    public ResultCode RunOnlineBackup()
    {
      if (!Authenticated)
        return ResultCode.UserNotAuthenticated;

      try
      {
        BackupScheduler.StartOnlineBackup(Account.Credentials);
        return ResultCode.Success;
      }
      catch (FileNotFoundException error)
      {
        SysLog.Error(error, "RunOnlineBackup");
        return ResultCode.VALSAFENUploadagentNotFound;
      }
      catch (Exception error)
      {
        SysLog.Error(error, "RunOnlineBackup");
        return ResultCode.UnexpectedError;
      }
    }

    /// <summary>
    /// 0 scans the personal folders only (auto scan mode), 1 scans everything.
    /// </summary>
    public ResultCode SetScanSettings(int scanSettings)
    {
      if (!Authenticated)
        return ResultCode.UserNotAuthenticated;
      if (scanSettings != 0 && scanSettings != 1)
        return ResultCode.InvalidInputParameters;

      try
      {
        var repository = new ScanSettingsRepository(Account, VALSAFEN.Client.Core.DB.DB.Config());
        var settings = repository.Load() ?? repository.New();
        settings.ScanJustPersonal = scanSettings == 0;
        repository.Save(settings);
        return ResultCode.Success;
      }
      catch (Exception error)
      {
        SysLog.Error(error, "SetScanSettings");
        return ResultCode.UnexpectedError;
      }
    }

    public ResultCode SetCulture(string culture)
    {
      var available = LocalizationManager.GetAvailableAppCultures().FirstOrDefault(c => c.Name.Equals(culture, StringComparison.OrdinalIgnoreCase));
      if (available == null)
        return ResultCode.InvalidInputParameters;

      LocalizationManager.SaveApplicationCulture(available);
      LocalizationManager.SetAppCultureToCurrentThread();
      return ResultCode.Success;
    }

    public ResultCode GetCulture(out string culture)
    {
      culture = LocalizationManager.GetApplicationCulture().Name;
      return ResultCode.Success;
    }

    public ResultCode GetAvailableCultures(out string[] cultures)
    {
      cultures = LocalizationManager.GetAvailableAppCultures().Select(c => c.Name).ToArray();
      return ResultCode.Success;
    }

    public ResultCode ChangeEnvironment(string envName)
    {
      if (string.IsNullOrEmpty(envName))
        return ResultCode.InvalidInputParameters;

      return EnvironmentChanger.ChangeEnvironment(envName) ? ResultCode.Success : ResultCode.ConfigurationError;
    }
  }
}
