/*
 * Signs a user in against a web service, makes sure a matching local account row exists in the
 * tbl_config table, and also requests trial accounts from the server. Authentication checks
 * connectivity and then runs the asynchronous login while pumping UI messages. It logs the outcome
 * and, only on success, calls ReCreateProxy. ReCreateProxy either refreshes an existing local
 * record, first rewriting it through UpdateAccountRecord when the record lacks a server URL, or
 * inserts a new row through CreateAccount_ExistServer_NewClient using details fetched from the
 * server. The account status returned by the login call is kept in a static field that
 * AccountStatus reads back.
 */
using System;
using System.Linq;
using DorbeVex.Library.WSClientService;
using System.Windows.Forms;
using System.Management;
using DorbeVex.UI;
using DorbeVex.Common;
using CalnoNo;
using CalnoNo.TordeTro;
using DorbeVex.Common.Message;
using System.Data.OleDb;

namespace DorbeVex.Library.AuthenticationUser
{
    public class AuthManager
    {
        /// <summary>
        /// Written only by the login call through its out parameter, and read by the log line and
        /// by AccountStatus. Because it is static, it holds whatever the most recent login set, and
        /// it keeps its default until a login sets it.
        /// </summary>
        private static UserAccountStatus _accountStatus;

        /// <summary>
        /// Maps the three handled results to localized resource text. Any other value, such as
        /// LoginResult.OK, falls to the default and comes back as its lowercased enum name, for
        /// example "ok".
        /// </summary>
        public static string GetLoginResultMessage(LoginResult resultCode)
        {
            switch (resultCode)
            {
                case LoginResult.NoInternetConnection:
                    return Resources.MB_No_Internet;

                case LoginResult.WrongLoginOrPassword:
                    return Resources.MB_Login_PasswordIncorrect;

                case LoginResult.UnknownError:
                    return Resources.MB_Login_Unknown_Error;

                default:
                    return resultCode.ToString().ToLower();
            }
        }


        /// <summary>
        /// Returns NoInternetConnection without contacting the server when the connectivity check
        /// fails. A successful login is downgraded to UnknownError when the local account record
        /// can't be prepared, so OK means that both the server login and the local setup went
        /// through.
        /// </summary>
        public static LoginResult Authentication(string login, string password)
        {
            if (!InternetConnection.CheckInternetConnection())
                return LoginResult.NoInternetConnection;

            var result = AuthenticationUser(login, password);

            // Logged before the local account step, so a later downgrade to UnknownError does not
            // show in this line. _accountStatus here is whatever the login call set, or the
            // earlier value if the call failed before setting it.
            SysLog.Info(
                "Login result: LoginResult.{0}. Account status: UserAccountStatus.{1}", 
                result, _accountStatus);

            // ReCreateProxy gets a null form, so a failure while creating the local account is
            // only logged and shows no message box.
            if (result == LoginResult.OK && !ReCreateProxy(null, login, password))
            {
                result = LoginResult.UnknownError;
            }

            return result;
        }

        /// <summary>
        /// Performs the web-service login and converts its ResultCode. Any exception thrown inside
        /// the try block is logged with the login name and reported as UnknownError rather than
        /// rethrown.
        /// </summary>
        private static LoginResult AuthenticationUser(string login, string password)
        {
            SysLog.Info("User authentication");

            try
            {
                var _ws = WS.Initialize<ClientService>();

                // Starts the Begin/End asynchronous pair. The two nulls are the callback and the
                // state object, so completion is detected only by polling IsCompleted below.
                var _wsResult = _ws.BeginAuthenticate(login, password, null, null);

                //Wait until it finishes
                while (!_wsResult.IsCompleted)
                {
                    // DoEvents processes pending window messages so the UI keeps repainting while
                    // this thread waits. The loop has no timeout and ends only when the call
                    // completes.
                    Application.DoEvents();
                }

                string _ipToUse;
                // EndAuthenticate yields the result and fills both _accountStatus and the server
                // address to use. If the asynchronous call failed, End rethrows and the catch
                // below handles it.
                var result = _ws.EndAuthenticate(_wsResult, out _accountStatus, out _ipToUse);

                if (result == ResultCode.Success)
                {
                    // Initialize WS with server being directly used:
                    WS.Initialize(_ipToUse);
                }

                return ConvertToLoginResult(result);
            }
            catch (Exception ex)
            {
                SysLog.Error(ex, "Error AuthenticationUser with login {0}", login);

                return LoginResult.UnknownError;
            }
        }

        /// <summary>
        /// Returns true only when the server's result code exactly equals the text of
        /// CreateAccountResult.Success, compared as a case-sensitive string.
        /// </summary>
        public static bool CreateTrialAccount(ContainerControl callerControl, CreateAccountParams accountParams)
        {
            var wsResult = CreateTrialAccountOnServer(accountParams);
            if (wsResult.Code == CreateAccountResult.Success.ToString())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Overwrites PaymentPlanId and ReferralUserId on the caller's object, then sends the
        /// account fields to the server with the same polling wait as the login. Exceptions are not
        /// caught here, so they reach the caller of CreateTrialAccount.
        /// </summary>
        private static MethodResult CreateTrialAccountOnServer(CreateAccountParams accountParams)
        {
            SysLog.Info("Create new account on server...");

            accountParams.PaymentPlanId = 4362;
            accountParams.ReferralUserId = 0;
            var _ws = WS.Initialize<ClientService>();
            var _wsResult = _ws.BeginCreateTrialAccount(
                accountParams.FirstName,
                accountParams.UserName,
                accountParams.Password,
                accountParams.Email,
                GetCustomerTypeCode(), 
                accountParams.IsUltraSafe,
                accountParams.SecretQuestion,
                accountParams.Answer,
                null, null);

            //Wait until it finishes
            while (!_wsResult.IsCompleted)
            {
                Application.DoEvents();
            }

            var result = _ws.EndCreateTrialAccount(_wsResult);
            return result;
        }

        /// <summary>
        /// Sends the configured customer type code only when the application setting enables it;
        /// otherwise null goes to the server.
        /// </summary>
        private static string GetCustomerTypeCode()
        {
             if (!Settings.Application.CreateAccountWithCustomerType) return null;
             return Settings.Application.CustomerTypeCode;
        }

        /// <summary>
        /// Makes sure a local Account exists for the login and refreshes its information. A nonzero
        /// id is treated as an existing local record, and the other branch builds a record from
        /// server details. The result is false only when that creation returns null, because the
        /// existing-record branch always keeps a non-null account.
        /// </summary>
        private static bool ReCreateProxy(Form callerForm, string login, string password)
        {
            SysLog.Info("ReCreateProxy for login: " + login);

            var _account = new Account(login, password);
            if (_account.id != 0)
            {
                // Check if this client has an IP, if not then update the account record
                if (string.IsNullOrEmpty(_account.serverURL))
                {                    
                    // A record without a server URL is rewritten with the default recovery folder
                    // and the backup server, then reloaded so _account reflects the new values.
                    // UpdateAccountRecord swallows its own errors, so the reload happens even when
                    // the update failed.
                    UpdateAccountRecord(login, password, Settings.Folders.DefaultRecoveryFolder, WS.BackupServerName);
                    _account = new Account(login, password);                    
                }

                _account.UpdateAccountInformation();                
            }
            else
            {
                // No local record exists yet, so one is inserted with the same recovery folder and
                // backup server. Null comes back if anything in that step threw.
                _account = CreateAccount_ExistServer_NewClient(callerForm, login, password, Settings.Folders.DefaultRecoveryFolder, WS.BackupServerName);

                if (_account != null)
                    _account.UpdateAccountInformation();
            }

            return _account != null;
        }

        // this is used to create an account for an existing account/server when the user is on a new client (ie: a new installation)
        private static Account CreateAccount_ExistServer_NewClient(ContainerControl callerControl, string login, string password, string recovePath, string ipToUse)
        {
            // Fetches the account details from the server, picks a nightly backup time and inserts
            // one tbl_config row for the login, then builds Account objects from the plain
            // password. Any exception is logged, shown to the user when a caller control is given,
            // and turned into a null result. Examples are a details string with fewer than seven
            // fields or a date that Convert.ToDateTime can't parse.
            SysLog.Info("Start CreateAccount_ExistServer_NewClient");
            try
            {
                var _password = password;
                // The encrypted form goes into the tpassword column, while _password keeps the
                // plain value for the Account constructors at the end.
                password = (Global.EncryptPassword(password));

                // get detailes of the account that are sent by the server
                var wsprocess = WS.Initialize<Web.Process.wsprocess1>();
                var details = wsprocess.GetDetails(login);
                var detailsToken = new[] { '?' };   // '?' is used because '+' has meaning in emails, etc.
                // Fields are positional: index 0 is the user, 1 the account space, 2 the account
                // number, 3 the used space, 4 and 5 the account start and end dates, and 6 the
                // total files. All seven must be present, or the indexing below throws.
                var sdetails = details.Split(detailsToken);

                //Sometimes timeslots are different due to internet speed, ensure backup does not run directly after install
                var newBkTime = DateTime.Today.AddHours(23);
                var newBkTime2 = DateTime.Today.AddDays(1).AddHours(5);
                // The backup time is random between 23:00 today and 05:00 tomorrow. For example, a
                // pick of 02:30 tomorrow makes the next run 02:30 tomorrow.
                var newBackupTime = Services.GetRandomTime(newBkTime, newBkTime2);

                // OleDb binds '?' placeholders by position, not by the parameter names, so the 31
                // parameters below must stay in the order of the first 31 columns in the insert
                // list. bFirstLaunchBackupWizard is set by the literal True instead of a
                // parameter. dNextSchdTime is rebuilt from its parts to drop fractions of a
                // second, so a pick of 02:30:41.734 is stored as 02:30:41.
                var mySqlConnection = DBManager.GetNewConnection();
                if (mySqlConnection.State == System.Data.ConnectionState.Closed)
                    mySqlConnection.Open();
                // Insert the details of the account that was retrieved from the server
                
                new OleDbCommand("insert into tbl_config(tusername,tpassword,tsynctime,tsyncfreq,tsyncvalue,imissedevent,d_path,tSchdComplete,dNextSchdTime,autolog,AutoSync,ProtectView, ipAddressOfServerToUse, haveDisplayedWelcomePopup, bInclusionFilterOn,bExclusionFilterOn, tFilterMaskString,bLiveBackupEnabled,bOpenFileBackupEnabled,bShouldRunAsService,numCachingLevel,numIntelliCacheThreshold,tAccSpace,tUser,tAccNo,tUsedSpace,dAccFromDate,dAccToDate,iTotFiles,bPerformMissedBackups,iHourlyIncrement, bFirstLaunchBackupWizard) values(?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?, True)", mySqlConnection)
                { Parameters =
                    {
                        new OleDbParameter("@login", login),
                        new OleDbParameter("@password", password),
                        new OleDbParameter("@tsynctime", newBackupTime.ToString("HH:mm")),
                        new OleDbParameter("@tsyncfreq", "EveryDay"),
                        new OleDbParameter("@tsyncvalue", "Today"),
                        new OleDbParameter("@imissedevent", 3),
                        new OleDbParameter("@d_path", recovePath),
                        new OleDbParameter("@tSchdComplete", "Complete"),
                        new OleDbParameter("@dNextSchdTime", new DateTime(newBackupTime.Year, newBackupTime.Month, newBackupTime.Day, newBackupTime.Hour, newBackupTime.Minute, newBackupTime.Second)),
                        new OleDbParameter("@autolog", 1),
                        new OleDbParameter("@autoSync", 1),
                        new OleDbParameter("@protectView", 1),
                        new OleDbParameter("@ipAddressOfServerToUse", ipToUse),
                        new OleDbParameter("@haveDisplayedWelcomePopup", true),
                        new OleDbParameter("@bInclusionFilterOn",false),
                        new OleDbParameter("@bExclusionFilterOn",false),
                        new OleDbParameter("@tFilterMaskString",string.Empty),
                        new OleDbParameter("@bLiveBackupEnabled",false),
                        new OleDbParameter("@bOpenFileBackupEnabled",true),
                        new OleDbParameter("@bShouldRunAsService",false),
                        new OleDbParameter("@numCachingLevel", 2),
                        new OleDbParameter("@numIntelliCacheThreshold", 1),
                        // Set account info from server
                        new OleDbParameter("@tAccSpace", sdetails[1]),
                        new OleDbParameter("@tUser", sdetails[0]),
                        new OleDbParameter("@tAccNo", sdetails[2]),
                        new OleDbParameter("@tUsedSpace", sdetails[3]),
                        new OleDbParameter("@dAccFromDate", Convert.ToDateTime(sdetails[4])),
                        new OleDbParameter("@dAccToDate", Convert.ToDateTime(sdetails[5])),
                        new OleDbParameter("@iTotFiles", sdetails[6]),
                        // Perform backups as missed on startup and and repeat increment
                        new OleDbParameter("@bPerformMissedBackups", true),
                        new OleDbParameter("@iHourlyIncrement", 3),

                    }

                }.ExecuteNonQuery();
                mySqlConnection.Close();
                Global.WriteNumberOfAsyncThreads(login, 23);

                // Global.Account and the returned object are two separate Account instances built
                // from the same login and plain password.
                Global.Account = new Account(login, _password);            
                return new Account(login, _password);
            }
            catch (Exception ex)
            {
                // Only callers that pass a control get a message box; its text includes the server
                // address and the exception message.
                if (callerControl != null)
                {
                    ElriVia.Show(callerControl, string.Format(Resources.MB_CannotCreateAccount, ipToUse, ex.Message), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                SysLog.Error(ex, "Error creating new account at CreateAccount_ExistServer_NewClient()");
                return null;
            }
        }

        /// <summary>
        /// Rewrites the existing tbl_config row for the login with the same schedule, options and
        /// server details that a new row gets, but leaves the stored password and user name as they
        /// are. Errors of any kind are only logged, so callers can't tell whether the update
        /// happened. If no row has that user name, nothing changes and no error is raised.
        /// </summary>
        public static void UpdateAccountRecord(string login, string password, string recovePath, string ipToUse)
        {
            try
            {
                var wsprocess = WS.Initialize<Web.Process.wsprocess1>();
                var details = wsprocess.GetDetails(login);
                var detailsToken = new[] { '?' };   // '?' is used because '+' has meaning in emails, etc.
                var sdetails = details.Split(detailsToken);

                //Sometimes timeslots are different due to internet speed, ensure backup does not run directly after install
                var newBkTime = DateTime.Today.AddHours(23);
                var newBkTime2 = DateTime.Today.AddDays(1).AddHours(5);
                var newBackupTime = Services.GetRandomTime(newBkTime, newBkTime2);

                // As with the insert, '?' placeholders bind by position. The thirty SET values
                // come first in column order, and tusername for the WHERE clause must stay last.
                // Unlike the insert, bFirstLaunchBackupWizard is a parameter here.
                var mySqlConnection = DBManager.GetNewConnection();
                if (mySqlConnection.State == System.Data.ConnectionState.Closed)
                    mySqlConnection.Open();

                new OleDbCommand("update tbl_config set tsynctime = ?,tsyncfreq = ?, tsyncvalue = ?, imissedevent = ?, d_path = ?, tSchdComplete = ?, dNextSchdTime = ?, autolog = ?, AutoSync = ?, ProtectView = ?, ipAddressOfServerToUse = ?, haveDisplayedWelcomePopup = ?, bInclusionFilterOn = ?, bExclusionFilterOn = ?, tFilterMaskString = ?, bLiveBackupEnabled = ?, bOpenFileBackupEnabled = ?, bShouldRunAsService = ?, numCachingLevel = ?, numIntelliCacheThreshold = ?, tAccSpace = ?, tUser = ?, tAccNo = ?, tUsedSpace = ?, dAccFromDate = ?, dAccToDate = ?, iTotFiles = ?, bPerformMissedBackups = ?, iHourlyIncrement = ?, bFirstLaunchBackupWizard = ? WHERE tusername = ?", mySqlConnection)
                { Parameters =
                    {
                        new OleDbParameter("@tsynctime",newBackupTime.ToString("HH:mm")),
                        new OleDbParameter("@tsyncfreq","EveryDay"),
                        new OleDbParameter("@tsyncvalue","Today"),
                        new OleDbParameter("@imissedevent",3),
                        new OleDbParameter("@d_path",recovePath),
                        new OleDbParameter("@tSchdComplete","Complete"),
                        new OleDbParameter("@dNextSchdTime",new DateTime(newBackupTime.Year, newBackupTime.Month, newBackupTime.Day, newBackupTime.Hour, newBackupTime.Minute, newBackupTime.Second)),
                        new OleDbParameter("@autolog", 1),
                        new OleDbParameter("@autoSync", 1),
                        new OleDbParameter("@protectView", 1),
                        new OleDbParameter("@ipAddressOfServerToUse",ipToUse),
                        new OleDbParameter("@haveDisplayedWelcomePopup",true),
                        new OleDbParameter("@bInclusionFilterOn",false),
                        new OleDbParameter("@bExclusionFilterOn",false),
                        new OleDbParameter("@tFilterMaskString",string.Empty),
                        new OleDbParameter("@bLiveBackupEnabled",false),
                        new OleDbParameter("@bOpenFileBackupEnabled",true),
                        new OleDbParameter("@bShouldRunAsService",false),
                        new OleDbParameter("@numCachingLevel",2),
                        new OleDbParameter("@numIntelliCacheThreshold",1),
                        // Set account info from server
                        new OleDbParameter("@tAccSpace", sdetails[1]),
                        new OleDbParameter("@tUser", sdetails[0]),
                        new OleDbParameter("@tAccNo", sdetails[2]),
                        new OleDbParameter("@tUsedSpace", sdetails[3]),
                        new OleDbParameter("@dAccFromDate",Convert.ToDateTime(sdetails[4])),
                        new OleDbParameter("@dAccToDate",Convert.ToDateTime(sdetails[5])),
                        new OleDbParameter("@iTotFiles", sdetails[6]),
                        new OleDbParameter("@bPerformMissedBackups",true),
                        new OleDbParameter("@iHourlyIncrement", 3),
                        new OleDbParameter("@bFirstLaunchBackupWizard",true),
                        new OleDbParameter("@tusername",login)
                    }
                }.ExecuteNonQuery();
                mySqlConnection.Close();
                Global.WriteNumberOfAsyncThreads(login, 23);
            }
            catch (Exception ex)
            {
                SysLog.Error(ex, "Error updating account record");
            }
        }

        /// <summary>
        /// Every credential or input-validation failure becomes WrongLoginOrPassword.
        /// InvalidSoapCredentials and any unlisted code fall through to UnknownError.
        /// </summary>
        private static LoginResult ConvertToLoginResult(ResultCode result)
        {
            switch (result)
            {
                case ResultCode.Success:
                    return LoginResult.OK;

                case ResultCode.InvalidInputParameters:
                case ResultCode.UserNotFound:
                case ResultCode.InvalidUserPassword:
                case ResultCode.InvalidUserNameOrPassword:
                case ResultCode.InvalidParameterUserName:
                case ResultCode.InvalidParameterUserPassword:
                    return LoginResult.WrongLoginOrPassword;

                case ResultCode.InvalidSoapCredentials:
                default:
                    return LoginResult.UnknownError;
            }
        }

        /// <summary>
        /// Exposes the account status from the most recent login call; see _accountStatus.
        /// </summary>
        public static UserAccountStatus AccountStatus
        {
            get { return _accountStatus; }
        }
    }
}
