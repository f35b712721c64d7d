/*
 * Signs a user in and sets up the local account for a WinForms client that talks to remote web
 * services. Authentication first asks a user-lookup service which server address belongs to the
 * login. It then points the web service proxies at that address, authenticates, and keeps the
 * returned account status in a static field. On success, ReCreateProxy either reloads an existing
 * local Account or writes a new row into tbl_config of the local OLE DB database.
 * CreateAccount_NewServer registers a user remotely and then takes the same local-setup path. Each
 * remote call is begun asynchronously and polled with Application.DoEvents, so the window keeps
 * repainting and optional Labels show progress text.
 */
using System;
using System.Data.OleDb;
using CalnoNo.TordeTro;
using System.Windows.Forms;
using CalnoNo.WSUserServices;
using CalnoNo.WSPelnoTia;
using CalnoNo.WSClientService;
using VALSAFEN.Contracts.Pelnotia.UserAccount;
using DorbeVex.Client.Library.UI.Controls;
using DorbeVex.Client.Library.UI;
using VALSAFENTools;

namespace CalnoNo.AuthenticationUser
{
    public class AuthManager
    {
        private enum AuthenticationResult
        {
            OK,WrongLoginOrPassword,NoInternetConnection,ServerError
        }

        /// <summary>
        /// Three codes map to localized resource messages. Any other code, including OK, falls back
        /// to the lower-cased enum name, so LoginResult.OK yields "ok".
        /// </summary>
        public static string GetLoginResultMessage(LoginResult resultCode)
        {
            switch (resultCode)
            {
                case LoginResult.NoInternetConnection:
                    return Properties.Resources.MB_No_Internet;
                case LoginResult.WrongLoginOrPassword:
                    return Properties.Resources.MB_Login_PasswordIncorrect;
                case LoginResult.UnknownError:
                    return Properties.Resources.MB_Login_Unknown_Error;
                default:
                    return resultCode.ToString().ToLower();
            }
        }

        /// <summary>
        /// Written only in AuthenticationUser, right after EndAuthenticate returns. An early exit
        /// such as no internet connection leaves the value from any earlier call in place.
        /// </summary>
        private static UserAccountStatus accountStatus;
        public static UserAccountStatus AccountStatus
        {
            get { return accountStatus; }
        }

        /// <summary>
        /// Passes a null label to AuthenticationUser, so the address lookup shows a WaitBox instead
        /// of label text. infoLabel is used only for the proxy step that follows.
        /// </summary>
        public static LoginResult Authentication(string login, string password, Label infoLabel)
        {
            LoginResult result = AuthenticationUser(login, password, null);
            UserAccountStatus status = AccountStatus;

            SysLog.Trace("Login result: LoginResult.{0}. Account status: UserAccountStatus.{1}", result, status);

            // The local proxy and account setup runs only after a successful login. callerForm is
            // passed as null, so any message box it raises has no owner.
            if (result == LoginResult.OK)
                ReCreateProxy(null, login, password, infoLabel);

            return result;
        }

        /// <summary>
        /// Makes up to two attempts. The first relies on GetGlobalAddress, which already re-points
        /// the web services to the looked-up address, and then authenticates. If anything there
        /// throws, the catch repeats the lookup, calls ReCreateWebServices explicitly and
        /// authenticates again. A second exception gives UnknownError.
        /// </summary>
        private static LoginResult AuthenticationUser(string Login, string Password, Label infoLabel)
        {
            SysLog.Trace("User authentication");

            LoginResult result;

            // Returns before touching the label or accountStatus.
            if (!InternetConnection.CheckInternetConnection())
                return LoginResult.NoInternetConnection;

            if (infoLabel != null)
            {
                infoLabel.Text = Properties.Resources.VALSAFENCl_UserAuthentication;
                infoLabel.Invalidate();
                infoLabel.Update();
                infoLabel.TopLevelControl.Invalidate();
                infoLabel.TopLevelControl.Update();
            }

            string serverError;

            try
            {
                string ipToUse = GetGlobalAddress(Login, infoLabel, out serverError);

                // An empty address with no error text means the lookup completed but returned
                // nothing, which is treated as an unknown login. Error text means the lookup call
                // itself failed, which is reported as UnknownError.
                if (ipToUse == string.Empty)
                {
                    if (serverError == string.Empty)
                        return LoginResult.WrongLoginOrPassword;

                    SysLog.Trace("GetGlobalAddress ServerError = {0}", serverError);
                    return LoginResult.UnknownError;
                }

                string Token;
                UserAccountStatus status;
                ClientService cs = WS.GetClientService();
                // The method blocks until the call completes, but DoEvents keeps processing window
                // messages, so other UI events can run while it waits.
                IAsyncResult ar = cs.BeginAuthenticate(Login, Password, null, null);
                while (!ar.IsCompleted)
                {
                    Application.DoEvents();
                }
                WSClientService.ResultCode code = cs.EndAuthenticate(ar, out status, out Token);

                // The token reaches WS before the result code is mapped, so it is handed over even
                // when the code is not Success.
                WS.SetDataServer(Token);

                accountStatus = status;
                result = ConvertToLoginResult(code);

                return result;
            }
            catch (Exception exp)
            {
                SysLog.LogError(exp, "Cannot authenticate user");
                // Starts empty so the inner catch can still log a URL if the lookup throws before
                // assigning it.
                string ipToUse = string.Empty;

                try
                {
                    ipToUse = GetGlobalAddress(Login, infoLabel, out serverError);
                    // Unlike the first attempt, an empty address does not stop this path.
                    // ReCreateWebServices receives whatever the lookup returned.
                    if (serverError != string.Empty)
                        SysLog.Trace("GetGlobalAddress ServerError = {0}", serverError);

                    WS.ReCreateWebServices(ipToUse);

                    string Token;
                    UserAccountStatus status;
                    ClientService cs = WS.GetClientService();
                    IAsyncResult ar = cs.BeginAuthenticate(Login, Password, null, null);
                    while (!ar.IsCompleted)
                    {
                        Application.DoEvents();
                    }
                    WSClientService.ResultCode code = cs.EndAuthenticate(ar, out status, out Token);

                    accountStatus = status;
                    result = ConvertToLoginResult(code);

                    return result;
                }
                catch (Exception ex)
                {
                    SysLog.LogError(ex, $"Error initializing with url {ipToUse} at AuthenticationUser()");
                    return LoginResult.UnknownError;
                }
            }
        }

        /// <summary>
        /// An Account built from the credentials with a non-zero id counts as already known
        /// locally. In that case the services are re-pointed to its stored server URL and its
        /// information is refreshed. Otherwise the server address is looked up and a new local
        /// configuration row is created for the login.
        /// </summary>
        private static void ReCreateProxy(Form callerForm, string Login, string Password, Label lbInfo)
        {
            SysLog.Trace("ReCreateProxy for login: " + Login);

            if (lbInfo != null)
            {
                lbInfo.Text = Properties.Resources.VALSAFENCl_NewProxyCreate;
                lbInfo.Invalidate();
                lbInfo.Update();
                lbInfo.TopLevelControl.Invalidate();
                lbInfo.TopLevelControl.Update();
            }

            if (!InternetConnection.CheckInternetConnection())
            {
                // Form derives from ContainerControl, so the cast succeeds; a null callerForm
                // passes a null owner.
                ElriVia.Show((ContainerControl)callerForm, Properties.Resources.MB_No_Internet,MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            Account account = new Account(Login, Password);

            if (account.id != 0)
            {
                WS.ReCreateWebServices(account.serverURL);
                account.UpdateAccountInformation();

            }
            else
            {
                string serverError;
                string globalAddress = GetGlobalAddress(Login, lbInfo, out serverError);

                account = CreateAccount_ExistServer_NewClient(callerForm, Login, Password, AppSettings.DefaultRecoveryFolder, globalAddress, lbInfo);
            }

        }

        /// <summary>
        /// Inserts one tbl_config row with default settings plus account details fetched from the
        /// server, then returns an Account for the login. Any failure shows a message box naming
        /// the server address and returns null. Nothing is retried.
        /// </summary>
        private static Account CreateAccount_ExistServer_NewClient(ContainerControl callerControl, string login, string password, string recovePath, string ipToUse, Label infoLabel)
        {
            SysLog.Trace("Start CreateAccount_ExistServer_NewClient");

            try
            {
                if (infoLabel != null)
                {
                    infoLabel.Text = Properties.Resources.VALSAFENCl_GetAccountDetails;
                    infoLabel.Invalidate();
                    infoLabel.Update();
                    infoLabel.TopLevelControl.Invalidate();
                    infoLabel.TopLevelControl.Update();
                }

                // The process service used for GetDetails below must target the user's server, so
                // the proxies are rebuilt first.
                WS.ReCreateWebServices(ipToUse);

                // Keeps the value exactly as the caller passed it, which is the one handed to the
                // returned Account. The encrypted form replaces password and is what gets stored
                // in the table.
                string encryptedPassword = password;
                password = Global.EncryptPassword(password);

                // The reply is split on '?' and read by position: 0 user, 1 account space, 2
                // account number, 3 used space, 4 and 5 dates, 6 file count. A reply with fewer
                // than seven fields throws, and the catch below handles it.
                string details = WS.GetProcess().GetDetails(login);
                char[] cd = new char[] { '?' };
                string[] detailsArray = details.Split(cd);

                // The nightly sync window runs from 23:00 today to 05:00 tomorrow.
                // Services.GetRandomTime picks a time from it, presumably to spread clients across
                // the night.
                DateTime startSyncTime = DateTime.Today.AddHours(23);
                DateTime endSyncTime = DateTime.Today.AddDays(1).AddHours(5);
                DateTime randomSyncHour = Services.GetRandomTime(startSyncTime, endSyncTime);

                using (OleDbConnection con = DBManager.GetNewConnection())
                {
                    con.Open();
                    // OleDb binds '?' placeholders by position, not by parameter name. The 31 Add
                    // calls below must stay in the same order as the first 31 columns.
                    // bFirstLaunchBackupWizard takes the literal True.
                    OleDbCommand command = new OleDbCommand("insert into tbl_config(tusername,tpassword,tsynctime,tsyncfreq,tsyncvalue,imissedevent,d_path,tSchdComplete,dNextSchdTime,autolog,AutoSync,ProtectView, ipAddressOfServerToUse, haveDisplayedWelcomePopup, bInclusionFilterOn,bExclusionFilterOn, tFilterMaskString,bLiveBackupEnabled,bOpenFileBackupEnabled,bShouldRunAsService,numCachingLevel,numIntelliCacheThreshold,tAccSpace,tUser,tAccNo,tUsedSpace,dAccFromDate,dAccToDate,iTotFiles,bPerformMissedBackups,iHourlyIncrement, bFirstLaunchBackupWizard) values(?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?, True)", con);
                    command.Parameters.Add(new OleDbParameter("@login", login));
                    command.Parameters.Add(new OleDbParameter("@password", password));
                    // Only hours and minutes are stored, for example "02:30".
                    command.Parameters.Add(new OleDbParameter("@tsynctime", randomSyncHour.ToString("HH:mm")));
                    command.Parameters.Add(new OleDbParameter("@tsyncfreq", "EveryDay"));
                    command.Parameters.Add(new OleDbParameter("@tsyncvalue", "Today"));
                    command.Parameters.Add(new OleDbParameter("@imissedevent", 3));
                    command.Parameters.Add(new OleDbParameter("@d_path", recovePath));
                    command.Parameters.Add(new OleDbParameter("@tSchdComplete", "Complete"));
                    // Combines today's date with the chosen clock time. A pick of 02:30 tomorrow
                    // becomes 02:30 today.
                    command.Parameters.Add(new OleDbParameter("@dNextSchdTime", new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, randomSyncHour.Hour, randomSyncHour.Minute, randomSyncHour.Second)));
                    command.Parameters.Add(new OleDbParameter("@autolog", 1));
                    command.Parameters.Add(new OleDbParameter("@autoSync", 1));
                    command.Parameters.Add(new OleDbParameter("@protectView", 1));
                    command.Parameters.Add(new OleDbParameter("@ipAddressOfServerToUse", ipToUse));
                    command.Parameters.Add(new OleDbParameter("@haveDisplayedWelcomePopup", true));
                    command.Parameters.Add(new OleDbParameter("@bInclusionFilterOn", false));
                    command.Parameters.Add(new OleDbParameter("@bExclusionFilterOn", false));
                    command.Parameters.Add(new OleDbParameter("@tFilterMaskString", string.Empty));
                    command.Parameters.Add(new OleDbParameter("@bLiveBackupEnabled", false));
                    command.Parameters.Add(new OleDbParameter("@bOpenFileBackupEnabled", true));
                    command.Parameters.Add(new OleDbParameter("@bShouldRunAsService", false));
                    command.Parameters.Add(new OleDbParameter("@numCachingLevel", 2));
                    command.Parameters.Add(new OleDbParameter("@numIntelliCacheThreshold", 1));
                    command.Parameters.Add(new OleDbParameter("@tAccSpace", detailsArray[1]));
                    command.Parameters.Add(new OleDbParameter("@tUser", detailsArray[0]));
                    command.Parameters.Add(new OleDbParameter("@tAccNo", detailsArray[2]));
                    command.Parameters.Add(new OleDbParameter("@tUsedSpace", detailsArray[3]));
                    // Convert.ToDateTime parses with the current culture, so the date text must
                    // match the machine's format or the insert is abandoned.
                    command.Parameters.Add(new OleDbParameter("@dAccFromDate", Convert.ToDateTime(detailsArray[4])));
                    command.Parameters.Add(new OleDbParameter("@dAccToDate", Convert.ToDateTime(detailsArray[5])));
                    command.Parameters.Add(new OleDbParameter("@iTotFiles", detailsArray[6]));
                    command.Parameters.Add(new OleDbParameter("@bPerformMissedBackups", true));
                    command.Parameters.Add(new OleDbParameter("@iHourlyIncrement", 3));
                    command.ExecuteNonQuery();
                }

                // Writes 15 as the async thread count for this login after the row is inserted.
                Global.WriteNumberOfAsyncThreads(login, 15);

                return new Account(login, encryptedPassword);
            }
            catch (Exception ex)
            {
                ElriVia.Show(callerControl, string.Format(Properties.Resources.MB_CannotCreateAccount, ipToUse, ex.Message), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                SysLog.LogError(ex, "Error creating new account at CreateAccount_ExistServer_NewClient()");
                return null;
            }
        }

        /// <summary>
        /// Registers the user through the user service, then creates the local configuration the
        /// same way an existing login does. infoLabel is dereferenced without a null check, so
        /// callers must supply one. On failure actionResult carries a localized message and the
        /// method returns null.
        /// </summary>
        public static Account CreateAccount_NewServer(ContainerControl callerControl, string firstName, string userName, string password, string emailAddress, string recoveryPath, out string actionResult, Label infoLabel)
        {
            SysLog.Trace("Create new account ...");
            infoLabel.Text = Properties.Resources.VALSAFENCl_WaitResponseFromServer;
            infoLabel.Invalidate();
            infoLabel.Update();
            infoLabel.TopLevelControl.Invalidate();
            infoLabel.TopLevelControl.Update();
            // Repaints once before the remote call starts, so the waiting message appears.
            Application.DoEvents();

            Account account = null;
            IAsyncResult ar;
            UserService userService = WS.GetUserServices();
            // The same AppSettings flag picks both the Begin call and its matching End call,
            // keeping the pair consistent.
            if (AppSettings.CreateAccountWithCustomerType)
            {
                ar = userService.BeginCreateAccountWithCustomerType(firstName, userName, password, emailAddress, AppSettings.CustomerTypeCode, null, null);
            }
            else
            {
                ar = userService.BeginCreateAccount(firstName, userName, password, emailAddress, null, null);
            }

            while (!ar.IsCompleted)
            {
                Application.DoEvents();
            }

            ReturnCode retCode;
            if (AppSettings.CreateAccountWithCustomerType)
            {
                retCode = userService.EndCreateAccountWithCustomerType(ar);
            }
            else
            {
                retCode = userService.EndCreateAccount(ar);
            }
            // Only Success yields an empty string, and an empty string is the only outcome that
            // lets account creation continue. Unlisted codes get the undefined-error message.
            switch (retCode)
            {
                case ReturnCode.UserNameAlreadyTaken:
                    actionResult = Properties.Resources.VALSAFENCl_CreateTrialAccount_AccountExists;
                    break;
                case ReturnCode.BackupServerIDNotFound:
                    actionResult = Properties.Resources.VALSAFENCl_CreateTrialAccount_ServetNotFound;
                    break;
                case ReturnCode.CreateAccountFailed:
                    actionResult = Properties.Resources.VALSAFENCl_CreateTrialAccount_FailCreating;
                    break;
                case ReturnCode.SendMailFailed:
                    actionResult = Properties.Resources.VALSAFENCl_CreateTrialAccount_SendMailFailed;
                    break;
                case ReturnCode.UnableToCreateAccount:
                    actionResult = Properties.Resources.VALSAFENCl_CreateTrialAccount_UnableCreate;
                    break;
                case ReturnCode.GeneralError:
                    actionResult = Properties.Resources.VALSAFENCl_CreateTrialAccount_GeneralError;
                    break;
                case ReturnCode.Success:
                    actionResult = "";
                    break;
                default:
                    actionResult = Properties.Resources.VALSAFENCl_CreateTrialAccount_UndefinedError;
                    break;
            }
            if (actionResult.Length > 0)
                SysLog.Trace( "Error account creating: " + actionResult);
            if (actionResult != string.Empty)
                return account;

            // actionResult is reused here as the lookup's error output. After a successful
            // registration it ends up either empty or holding the lookup's exception text.
            string ipToUse = GetGlobalAddress(userName, infoLabel, out actionResult);

            account = CreateAccount_ExistServer_NewClient(callerControl, userName, password, recoveryPath, ipToUse, infoLabel);

            return account;
        }

        /// <summary>
        /// Resets errorMessage to empty first, so callers can test for string.Empty. Progress goes
        /// to the label when one is given; otherwise a cancellable WaitBox tied to the pending call
        /// is shown. Exceptions from EndGetUserIp are caught inside, leaving ip empty with
        /// errorMessage set, and ReCreateWebServices is still called with that empty address.
        /// Failures before that point return empty without re-pointing anything.
        /// </summary>
        private static string GetGlobalAddress(string Login, Label infoLabel, out string errorMessage)
        {
            errorMessage = string.Empty;

            SysLog.Trace("Getting Global Server address");

            WaitBox box = null;
            if (infoLabel != null)
            {
                infoLabel.Text = Properties.Resources.VALSAFENCl_GetIP;
                infoLabel.TopLevelControl.Invalidate();
                infoLabel.TopLevelControl.Update();
            }

            try
            {
                Application.DoEvents();
                string ip = string.Empty;
                SysLog.Trace("Send request for a global address at " + (DateTime.Now));
                WSPelnoTia.wsUsers ws = WS.GetUsers();
                IAsyncResult ar = ws.BeginGetUserIp(Login, null, null);

                // The box is created only when there is no label, and the finally block disposes
                // it on every exit path.
                if (infoLabel == null)
                    box = WaitBox.ShowBoxWithCancel(Properties.Resources.VALSAFENCl_GetIP, null, true, ar);

                while (!ar.IsCompleted)
                {
                    Application.DoEvents();
                }

                try
                {
                    ip = ws.EndGetUserIp(ar);
                    SysLog.Trace("Get global address at " + (DateTime.Now));
                }
                catch (Exception ex)
                {
                    SysLog.LogError(ex, "Error executing WS.Users.EndGetUserIp");
                    errorMessage = ex.Message;
                }

                WS.ReCreateWebServices(ip);
                return ip;

            }
            catch (Exception ex)
            {
                SysLog.LogError(ex, "Cannot get Global Server address");
                errorMessage = ex.Message;
                return string.Empty;
            }
            finally
            {
                if (box != null)
                    box.Dispose();
            }
        }

        /// <summary>
        /// Every parameter and credential rejection collapses into WrongLoginOrPassword.
        /// InvalidSoapCredentials and any unlisted code become UnknownError.
        /// </summary>
        private static LoginResult ConvertToLoginResult(WSClientService.ResultCode result)
        {
            switch (result)
            {
                case CalnoNo.WSClientService.ResultCode.Success:
                    return LoginResult.OK;
                case CalnoNo.WSClientService.ResultCode.InvalidInputParameters:
                    return LoginResult.WrongLoginOrPassword;
                case CalnoNo.WSClientService.ResultCode.InvalidSoapCredentials:
                    return LoginResult.UnknownError;
                case CalnoNo.WSClientService.ResultCode.UserNotFound:
                    return LoginResult.WrongLoginOrPassword;
                case CalnoNo.WSClientService.ResultCode.InvalidUserPassword:
                    return LoginResult.WrongLoginOrPassword;
                case CalnoNo.WSClientService.ResultCode.InvalidUserNameOrPassword:
                    return LoginResult.WrongLoginOrPassword;
                case CalnoNo.WSClientService.ResultCode.InvalidParameterUserName:
                    return LoginResult.WrongLoginOrPassword;
                case CalnoNo.WSClientService.ResultCode.InvalidParameterUserPassword:
                    return LoginResult.WrongLoginOrPassword;
                default:
                    return LoginResult.UnknownError;
            }
        }
    }
}
