/*
 * Exposes online recovery operations to COM clients by delegating to a ClientAPI instance that is
 * created only after logger, database, web and proxy setup have run. Recovery events are raised
 * through protected On* helpers, which do nothing when no handler is attached. Login replaces the
 * ClientAPI instance before authenticating, and Account and Authentificated always read whichever
 * instance is current. Login and CancelRefreshRecoveryCache turn exceptions into UnexpectedError,
 * and the proxy methods map a false return from the client to UnexpectedError.
 */
namespace DorbeVex.Api.Online.Recover
{
  using System;
  using System.Runtime.InteropServices;

  using VALSAFEN.Client.Core.AccountManagement.User;
  using VALSAFEN.Client.Core.Init;
  using VALSAFEN.Client.Core.Settings;

  /// <summary>
  /// The VALSAFEN online recovery API enables you to access your online backup via a number of recovery functions.
  /// </summary>
  [ComVisible(true), Guid("571705f3-0509-11e0-b88e-001d60af2322"), ClassInterface(ClassInterfaceType.None), ComSourceInterfaces(typeof(IOnlineRecoveryEvents))]
  public partial class OnlineRecoveryApi : IOnlineRecoveryApi
  {
    /// <summary>
    /// Not readonly because Login swaps in a new instance, and every other member reads the current
    /// one.
    /// </summary>
    private ClientAPI clientApi;
    private readonly Operations.Logger.ILog log;

    /// <summary>
    /// Initializes a new instance of the <see cref="OnlineRecoveryApi"/> class.
    /// </summary>
    public OnlineRecoveryApi()
  {
    Design.Mode = false;

    // The log is fetched from Context only after SetupLogger has run, and ClientAPI is constructed
    // last.
    Bootstrapper.SetupLogger(null);
    log = Context.I.LogManager.GetLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    Bootstrapper.SetupDatabase();
    Bootstrapper.SetupWeb();
    InternetSettings.Instance.ApplyProxy();
    this.clientApi = new ClientAPI();
    }

    // Recovery events

    public event RecoveryErrorHandler RecoveryError;

    protected void OnRecoveryError(RecoveryErrorType errorType, string errorMessage)
    {
      // With no subscriber the event field is null, and invoking it would throw
      // NullReferenceException.
      if (RecoveryError != null)
        RecoveryError(errorType, errorMessage);
    }

    public delegate void RecoveryErrorHandler(RecoveryErrorType errorType, string errorMessage);

    public event RecoveryItemStartHandler RecoveryItemStart;

    /// <summary>
    /// Arguments are forwarded unchanged to subscribers.
    /// </summary>
    protected void OnRecoveryItemStart(string key, string fileName, int version, long size, string designationFolder, int itemProcessed, int itemTotal)
    {
      if (RecoveryItemStart != null)
        RecoveryItemStart(key, fileName, version, size, designationFolder, itemProcessed, itemTotal);
    }

    public delegate void RecoveryItemStartHandler(string key, string fileName, int version, long size, string designationFolder, int itemProcessed, int itemTotal);
    
    public event RecoveryItemSuccessHandler RecoveryItemSuccess;

    protected void OnRecoveryItemSuccess(string key, string fileName, int version, long size, string designationFolder, int itemProcessed, int itemTotal)
    {
      if (RecoveryItemSuccess != null)
        RecoveryItemSuccess(key, fileName, version, size, designationFolder, itemProcessed, itemTotal);
    }

    public delegate void RecoveryItemSuccessHandler(string key, string fileName, int version, long size, string designationFolder, int itemProcessed, int itemTotal);

    public event RecoveryProgressHandler RecoveryProgress;

    protected void OnRecoveryProgress(RecoveryProgressStep step, RecoveryItemType itemType, long byteProcessed, long byteTotal, int stepProcessed, int stepTotal)
    {
      if (RecoveryProgress != null)
        RecoveryProgress(step, itemType, byteProcessed, byteTotal, stepProcessed, stepTotal);
    }

    public delegate void RecoveryProgressHandler(RecoveryProgressStep step, RecoveryItemType itemType, long byteProcessed, long byteTotal, int stepProcessed, int stepTotal);

    public event FinishHandler Finish;

    protected void OnFinish(RecoverResult result)
    {
      if (Finish != null)
        Finish(result);
    }

    public delegate void FinishHandler(RecoverResult result);

    public Account Account { get { return clientApi.Account; } }

    public bool Authentificated { get { return clientApi.Authenticated; } }

    public ResultCode Login(string username, string password)
    {
      ResultCode result;
      try
      {
        // An existing session is kept as is, and no new ClientAPI is created.
        if (Authentificated)
        {
          log.Info(ResultCode.AlreadyAuthenticated.ToString());
          return ResultCode.AlreadyAuthenticated;
        }

        // Each attempt gets a fresh client, so after a failed login Authentificated reports the
        // new, unauthenticated instance.
        clientApi = new ClientAPI();
        result = clientApi.Authenticate(username, password);

        log.Info(result.ToString());
      }
      catch (Exception error)
      {
        log.Error(error, "Login(string username, string password) = ResultCode.GeneralError");
        // The log text says GeneralError, but the value returned is UnexpectedError.
        result = ResultCode.UnexpectedError;
      }

      return result;
    }

    public ResultCode Logout()
    {
      // The client's logout result is discarded, so Success is returned whatever happens, and no
      // authentication is required.
      clientApi.Logout();
      return ResultCode.Success;
    }

    public ResultCode SetProxySettings(bool enableProxy, string address, int port, string username, string password)
    {
      if (!clientApi.SetProxySettings(enableProxy, address, port, username, password))
      {
        log.Error("SetupProxySettings method, result = ResultCode.UnexpectedError");
        return ResultCode.UnexpectedError;
      }

      return ResultCode.Success;
    }

    public ResultCode GetProxySettings(out bool enableProxy, out string address, out int port, out string username, out string password)
    {
      // The out values are whatever the client call assigned, even when it returns false.
      if (!clientApi.GetProxySettings(out enableProxy, out address, out port, out username, out password))
      {
        log.Error("GetProxySettings method, result = ResultCode.UnexpectedError");
        return ResultCode.UnexpectedError;
      }

      return ResultCode.Success;
    }

    public ResultCode CancelRefreshRecoveryCache()
    {
      // Checked before the try, so an unauthenticated caller never reaches the recovery service.
      if (!Authentificated)
      {
        log.Info("CancelRefreshRecoveryCache() = ResultCode.UserNotAuthenticated");
        return ResultCode.UserNotAuthenticated;
      }

      try
      {
        var account = Account;
        var repository = VALSAFEN.Client.Core.Engines.Recovery.RecoveryService.Get(account);
        // The stop result is read synchronously: false becomes NothingToStop and true becomes
        // Success.
        var stopResult = repository.StopRefresh().Result;
        if (!stopResult) {
          return ResultCode.NothingToStop;
        }
        else {
          return ResultCode.Success;
        }
      }
      catch (Exception error)
      {
        // Any failure getting the service or stopping the refresh becomes UnexpectedError,
        // although the log text says GeneralError.
        log.Error(error, "CancelRefreshRecoveryCache() = ResultCode.GeneralError");
        return ResultCode.UnexpectedError;
      }
    }
  }
}
