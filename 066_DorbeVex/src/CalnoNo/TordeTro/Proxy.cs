/*
 * Manages a backup client's accounts and restore data by joining server web services to a local
 * OLE DB database. Account creation, re-creation and authentication first resolve the server
 * address with GlobalURL.GetGlobalAddress and then call WS.ReCreateWebServices, so later WS.Get...
 * calls reach that server. Account setup and refresh write server details into tbl_config, and the
 * restore readers turn ordered tbl_Recover rows into trees or "vlistpk|version" strings. Web calls
 * start asynchronously and are pumped with Application.DoEvents until complete. Each database
 * method takes its own connection from DBManager.GetNewConnection, and the static parentForm owns
 * every WaitBox shown here.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows.Forms;
using DorbeVex.Client.Library.UI.Controls;
using DorbeVex.Client.Library.UI;
using CalnoNo.WSUserServices;
using VALSAFENTools;
using static CalnoNo.VALSAFENDatabaseTables;

namespace CalnoNo.TordeTro
{
    public class Proxy
    {
        /// <summary>
        /// Set only by ReCreateProxy. It starts as null, so ExistLockPMUFile throws a
        /// NullReferenceException if it is read before ReCreateProxy has assigned an account.
        /// </summary>
        private Account _account;
        /// <summary>
        /// Static, so every Proxy instance shares one owner form. ChangePassword, SendTestEmail and
        /// UpdateAccount pass it to WaitBox, so it should be set through ParentForm before those
        /// are called.
        /// </summary>
        private static System.Windows.Forms.Form parentForm;

        public bool ExistLockPMUFile
        {
            get
            {
                string login = _account.Login;
                // The login is used as the file name exactly as stored, so any character that is
                // invalid in a file name makes the path invalid.
                string fileLockPmu =
                    string.Format("{0}\\pmu\\{1}.sospmu",
                    Services.VALSAFENApplicationPath,
                    login
                    );
                return File.Exists(fileLockPmu);
            }
        }

        /// <summary>
        /// Rebuilds this proxy's account for the given credentials and returns this, or null when a
        /// new local account cannot be created. If there is no internet connection it shows an
        /// error and returns this with the previous _account untouched. Otherwise _account is
        /// replaced before any server work.
        /// </summary>
        public Proxy ReCreateProxy(
            System.Windows.Forms.Form callerForm,
            string Login,
            string Password,
            Label lbInfo
            )
        {
            System.SysLog.Trace(
                "ReCreateProxy for login: " + Login
                );
            // The label is optional. Invalidate followed by Update forces an immediate repaint of
            // the label and its top-level form, because the slow calls that follow keep the UI
            // thread busy and would delay a normal paint.
            if (lbInfo != null)
            {
                lbInfo.Text =
                    SR.SOSCL_NEW_PROXY_CREATE;
                lbInfo.Invalidate();
                lbInfo.Update();
                lbInfo.TopLevelControl.Invalidate();
                lbInfo.TopLevelControl.Update();
            }
            if (!InternetConnection.CheckInternetConnection())
            {
                ElriVia.Show(
                    callerForm,
                    SR.GLOB_NO_INTERNET,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                    );
                return this;
            }

            // The branch below depends on the id of the Account built from these credentials. A
            // nonzero id points the web services at that account's serverURL. Zero goes on to
            // insert a new local tbl_config row.
            _account = new Account(Login, Password);

            if(_account.id != 0)
            {
                // The web services must be rebuilt for this account's server before
                // UpdateAccountInformation talks to it.
                WS.ReCreateWebServices(_account.serverURL);
                
                //update user's Details subject to availability of the server
                _account.UpdateAccountInformation();
            }
            else
            {
                // возможно потребуется переподключение к серверу
                // если аккаунта нет на текущем, а мы ищем в базе основного
                string globalURL;
                // ipToUse is the address that both the web services and the new tbl_config row
                // will use. The out globalURL is not read again in this method.
                string ipToUse = GlobalURL.GetGlobalAddress(
                    Login, 
                    lbInfo, 
                    out globalURL
                    );
                // When account creation fails, _account is set to null as well, so
                // ExistLockPMUFile throws afterwards until a later call succeeds. Restored files
                // default to a RecoveredFiles folder under the application path.
                _account =
                    CreateAccount_ExistServer_NewClient(
                    callerForm,
                    Login,
                    Password,
                    Services.VALSAFENApplicationPath + "\\RecoveredFiles",
                    ipToUse,
                    lbInfo
                    );
                // CreateAccount_ExistServer_NewClient has already shown and logged the error, so
                // this method just passes the null on.
                if(_account == null)
                {
                    return null;
                }
            }
            return this;
        }

        /// <summary>
        /// Static accessor for the shared owner form. Setting it on one instance affects the
        /// WaitBox owner for all of them.
        /// </summary>
        public static System.Windows.Forms.Form ParentForm
        {
            get
            {
                return parentForm;
            }
            set
            {
                parentForm = value;
            }
        }
        /// <summary>
        /// Upgrade to premium ports (Live, Single, Multi), this opens in the internet browser.
        ///     it isn't using the old logic -- because old
        ///     storescheme makes upgrade access not transparent and errorneous
        /// </summary>
 
        public static void UpgradeAccountSpace(Account account)
        {
            // Process.Start with a URL hands it to the system's default handler. UpgradeAccount
            // builds the same URL but launches it through ExplorerProcess.
            Process.Start(GetUpgradeURL(account));
        }

        /// <summary>
        /// Registers, in the local database only, an account that already exists on the server at
        /// ipToUse. It fetches the account details from that server, inserts one tbl_config row
        /// with fixed defaults plus those details, and returns an Account for the plain password.
        /// Any failure (web call, detail parsing, database) is shown in a message that names the
        /// IP, is logged, and yields null.
        /// </summary>
        public Account CreateAccount_ExistServer_NewClient(
            ContainerControl callerControl,
            string Login,
            string Password,
            string RecovePath,
            string ipToUse,
            Label infoLabel
            )
        {
            System.SysLog.Trace(
                "Start CreateAccount_ExistServer_NewClient"
                );
            try
            {
                // The label is optional here. When it is present it is repainted at once, as in
                // ReCreateProxy.
                if (infoLabel != null)
                {
                    infoLabel.Text =
                        SR.SOSCL_GET_ACCOUNT_DETAILS;
                    infoLabel.Invalidate();
                    infoLabel.Update();
                    infoLabel.TopLevelControl.Invalidate();
                    infoLabel.TopLevelControl.Update();
                }
                // Must come before WS.GetProcess so that GetDetails queries the server chosen for
                // this login.
                WS.ReCreateWebServices(ipToUse);
                // The plain password is kept for the returned Account. Only the value from
                // Global.EncryptPassword is stored in tbl_config.tpassword, which
                // GetAccountPassword later decrypts.
                string plainPassword = Password;

                Password = Global.EncryptPassword(Password);
                string strDetails =
                    WS.GetProcess().GetDetails(Login);
                // The server returns the details as one string separated by '?'. The insert below
                // reads indexes 0 to 6, so a reply with fewer than seven fields throws
                // IndexOutOfRangeException. A non-date at index 4 or 5 throws from
                // Convert.ToDateTime. Either lands in the catch.
                char[] sep = { '?' };
                string[] details = strDetails.Split(sep);
                // The scheduled sync time is drawn from Services.GetRandomTime over the window
                // from 23:00 today to 05:00 tomorrow.
                DateTime Today = DateTime.Today.AddHours(23);
                DateTime Tommorow =
                    DateTime.Today.AddDays(1).AddHours(5);
                DateTime randTime =
                    Services.GetRandomTime(Today, Tommorow);
                // The connection is opened only if it comes back closed, so a connection that is
                // already open is reused as it is.
                OleDbConnection con = DBManager.GetNewConnection();

                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }

                // OLE DB binds the ? placeholders by position and ignores the parameter names. The
                // 31 Add calls below must therefore stay in exactly the order of the 31 columns
                // listed. Adding or moving a column means moving its parameter too.
                OleDbCommand command =
                    new OleDbCommand(
                        "insert into tbl_config(tusername,tpassword,tsynctime,tsyncfreq,tsyncvalue,imissedevent,d_path,tSchdComplete,dNextSchdTime,autolog,AutoSync,ProtectView, ipAddressOfServerToUse, haveDisplayedWelcomePopup, bInclusionFilterOn,bExclusionFilterOn, tFilterMaskString,bLiveBackupEnabled,bOpenFileBackupEnabled,bShouldRunAsService,numCachingLevel,numIntelliCacheThreshold,tAccSpace,tUser,tAccNo,tUsedSpace,dAccFromDate,dAccToDate,iTotFiles,bPerformMissedBackups,iHourlyIncrement) values(?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)",
                        con
                        );

                command.Parameters.Add(new OleDbParameter("@login", Login));
                command.Parameters.Add(new OleDbParameter("@password", Password));
                // 24-hour "HH:mm" text, so a random time of 01:17:42 is stored as "01:17".
                command.Parameters.Add(new OleDbParameter("@tsynctime", randTime.ToString("HH:mm")));
                command.Parameters.Add(new OleDbParameter("@tsyncfreq", "EveryDay"));
                command.Parameters.Add(new OleDbParameter("@tsyncvalue", "Today"));
                command.Parameters.Add(new OleDbParameter("@imissedevent", 3));
                command.Parameters.Add(new OleDbParameter("@d_path", RecovePath));
                command.Parameters.Add(new OleDbParameter("@tSchdComplete", "Complete"));
                // Takes today's date and the time of randTime. If randTime is 01:17:42 tomorrow,
                // the stored next schedule is today at 01:17:42, while tsynctime holds "01:17".
                command.Parameters.Add(
                    new OleDbParameter(
                    "@dNextSchdTime",
                    new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, randTime.Hour, randTime.Minute, randTime.Second)
                    )
                    );
                command.Parameters.Add(new OleDbParameter("@autolog", 1));
                command.Parameters.Add(new OleDbParameter("@autoSync", 1));
                command.Parameters.Add(new OleDbParameter("@protectView", 1));
                command.Parameters.Add(
                    new OleDbParameter("@ipAddressOfServerToUse", ipToUse)
                    );
                command.Parameters.Add(
                    new OleDbParameter("@haveDisplayedWelcomePopup", true)
                    );
                command.Parameters.Add(
                    new OleDbParameter("@bInclusionFilterOn", false)
                    );
                command.Parameters.Add(
                    new OleDbParameter("@bExclusionFilterOn", false)
                    );
                command.Parameters.Add(
                    new OleDbParameter("@tFilterMaskString", string.Empty)
                    );
                command.Parameters.Add(
                    new OleDbParameter("@bLiveBackupEnabled", false)
                    );
                command.Parameters.Add(
                    new OleDbParameter("@bOpenFileBackupEnabled", true)
                    );
                command.Parameters.Add(
                    new OleDbParameter("@bShouldRunAsService", false)
                    );
                command.Parameters.Add(
                    new OleDbParameter("@numCachingLevel", 2 /* intelli-cache */)
                    );
                command.Parameters.Add(
                    new OleDbParameter("@numIntelliCacheThreshold", 1 /*default*/)
                    );
                // Detail indexes map to columns as follows: 1 is account space, 0 is the user, 2
                // is the account number, 3 is used space, 4 and 5 are the account dates, and 6 is
                // the total file count.
                command.Parameters.Add(new OleDbParameter("@tAccSpace", details[1]));
                command.Parameters.Add(new OleDbParameter("@tUser", details[0]));
                command.Parameters.Add(new OleDbParameter("@tAccNo", details[2]));
                command.Parameters.Add(new OleDbParameter("@tUsedSpace", details[3]));
                // Convert.ToDateTime parses with the current culture, so the server's date text
                // must be in a format that culture accepts.
                command.Parameters.Add(new OleDbParameter("@dAccFromDate", Convert.ToDateTime(details[4])));
                command.Parameters.Add(new OleDbParameter("@dAccToDate", Convert.ToDateTime(details[5])));
                command.Parameters.Add(new OleDbParameter("@iTotFiles", details[6]));
                command.Parameters.Add(
                    new OleDbParameter(
                    "@bPerformMissedBackups",
                    true // default value
                    )
                    );
                command.Parameters.Add(
                    new OleDbParameter(
                        "@iHourlyIncrement",
                        3  // default value
                    )
                );
                command.ExecuteNonQuery();
                // The close is reached only on success. When an exception occurs, control jumps
                // straight to the catch from wherever the failure happened.
                con.Close();
                //save number of asynchronous threads in registry
                Global.WriteNumberOfAsyncThreads(Login, 15);
                // Built from plainPassword, so the caller's Account holds the unencrypted password
                // even though the database holds the encrypted one.
                return new Account(
                    Login,
                    plainPassword
                    );
            }
            catch (Exception ex)
            {
                // The message includes ipToUse so the user can see which server the failed attempt
                // used.
                ElriVia.Show(
                    callerControl,
                    string.Format("{0} IP: {1}. {2}", SR.SOSCL_CANNOT_CREATE_ACCOUNT, ipToUse, ex.Message),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                    );
                System.SysLog.LogError(ex, "Error creating new account at CreateAccount_ExistServer_NewClient()");
                return null;
            }
        }

        /// <summary>
        /// Convenience overload for callers without a status label. It passes null, so every label
        /// update in the main overload is skipped.
        /// </summary>
        public Account CreateAccount_ExistServer_NewClient(
            ContainerControl callerControl,
            string Login,
            string Password,
            string RecovePath,
            string ipToUse
            )
        {
            return
                CreateAccount_ExistServer_NewClient(
                callerControl,
                Login,
                Password,
                RecovePath,
                ipToUse,
                null //not Label
                );
        }

        /// <summary>
        /// Создает аккаунт на VALSAFEN-сервере для нового пользователя
        /// </summary>
        /// <returns>
        /// Возвращает новый аккаунт
        /// </returns>
        public Account CreateAccount_NewServer(
            ContainerControl callerControl,
            string FirstName,
            string UserName,
            string Password,
            string EmailAddress,
            string RecoveryPath,
            out string ActionResult,
            Label infoLabel,
            string CustomerTypeCode)
        {
            // Unlike the other methods, this one uses infoLabel without a null check, so callers
            // must pass a label.
            System.SysLog.Trace("Create new account ...");
            infoLabel.Text =
                SR.SOSCL_WAIT_RESPONSE_FROM_SERVER;
            infoLabel.Invalidate();
            infoLabel.Update();
            infoLabel.TopLevelControl.Invalidate();
            infoLabel.TopLevelControl.Update();
            // DoEvents lets the forced repaint and any queued window messages run before the
            // blocking server work starts.
            Application.DoEvents();

            Account res = null;

            // A null customer type is treated as the default "VALSAFEN". Only that value uses the plain
            // CreateAccount call.
            if (CustomerTypeCode == null)
                CustomerTypeCode = "VALSAFEN";

            // Both Begin calls run the server request asynchronously with no callback. The
            // IAsyncResult is polled below and handed to the matching End call.
            IAsyncResult asyncResult;
            WSUserServices.UserService userService = WS.GetUserServices();
            if (CustomerTypeCode == "VALSAFEN")
                asyncResult = userService.BeginCreateAccount(FirstName, UserName, Password, EmailAddress, null, null);
            else
                asyncResult = userService.BeginCreateAccountWithCustomerType(FirstName, UserName, Password, EmailAddress, CustomerTypeCode, null, null);

            // The busy loop pumps UI messages so the window stays responsive while it waits.
            // Because of this, other UI events such as clicks can run inside this method.
            while (!asyncResult.IsCompleted)
            {
                Application.DoEvents();
            }

            // The End call has to pair with the Begin call that produced asyncResult, so the same
            // customer-type test picks it again.
            WSUserServices.ReturnCode createResult;
            if (CustomerTypeCode == "VALSAFEN")
                createResult = userService.EndCreateAccount(asyncResult);
            else
                createResult = userService.EndCreateAccountWithCustomerType(asyncResult);

            // Maps each server return code to a user message. Success is the only case that leaves
            // ActionResult empty, and any code not listed gets the undefined-error message.
            switch (createResult)
            {
                case WSUserServices.ReturnCode.UserNameAlreadyTaken:
                    ActionResult =
                        SR.SOSCL_CREATE_TRIAL_ACCOUNT_ACCOUNT_EXISTS;
                    break;
                case WSUserServices.ReturnCode.BackupServerIDNotFound:
                    ActionResult =
                        SR.SOSCL_CREATE_TRIAL_ACCOUNT_SERVER_NOT_FOUND;
                    break;
                case WSUserServices.ReturnCode.CreateAccountFailed:
                    ActionResult =
                        SR.SOSCL_CREATE_TRIAL_ACCOUNT_FAIL_CREATING;
                    break;
                case WSUserServices.ReturnCode.SendMailFailed:
                    ActionResult =
                        SR.SOSCL_CREATE_TRIAL_ACCOUNT_SEND_MAIL_FAILED;
                    break;
                case WSUserServices.ReturnCode.UnableToCreateAccount:
                    ActionResult =
                        SR.SOSCL_CREATE_TRIAL_ACCOUNT_UNABLE_CREATE;
                    break;
                case WSUserServices.ReturnCode.GeneralError:
                    ActionResult =
                        SR.SOSCL_CREATE_TRIAL_ACCOUNT_GENERAL_ERROR;
                    break;
                case WSUserServices.ReturnCode.Success:
                    ActionResult = "";
                    break;
                default:
                    ActionResult =
                        SR.SOSCL_CREATE_TRIAL_ACCOUNT_SERVER_UNDEFINED_ERROR;
                    break;
            }
            if (ActionResult.Length > 0)
            {
                System.SysLog.Trace("Error account creating: " + ActionResult);
            }
            // Any non-empty ActionResult means the server refused or failed, so res is still null
            // when it is returned. The caller reads the reason from ActionResult.
            if (ActionResult != string.Empty)
            {
                return res;
            }

            // получение URL-адреса сервера созданного аккаунта
            string ipToUse = GlobalURL.GetGlobalAddress(UserName, infoLabel, out ActionResult);
            // The plain password is passed on, and that method encrypts it for storage. If the
            // local insert fails, the result is null even though the account now exists on the
            // server.
            res = CreateAccount_ExistServer_NewClient(
                callerControl,
                UserName,
                Password,
                RecoveryPath,
                ipToUse,
                infoLabel
                );
            return res;
        }

        /// <summary>
        /// Получить список backup для конкретного аккаунта
        /// </summary>
        public SmallBackup[] GetBackupList(Account account, Filter filter)
        {
            // Stays null when no row matches, so callers get null rather than an empty array.
            SmallBackup[] backups = null;

            
            
            // The connection is opened only when it comes back closed. The same connection is used
            // for the reader below.
            OleDbConnection con =
                DBManager.GetNewConnection();

            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }
            SysLog.Trace("select...");
            string pathFilter;
            // Builds the LIKE pattern for the file name. For ".*" only the name part matters: part
            // "report" gives "%report%". Otherwise the type is anchored at the end: part "report"
            // with type ".doc" gives "%report%.doc", before any change DBManager.WrapedLike makes
            // to each piece.
            if (filter.FileType == ".*")
                pathFilter = string.Format(
                    "%{0}%",
                    DBManager.WrapedLike(filter.FileNamePart)
                    );
            else
                pathFilter = string.Format(
                    "%{0}%{1}",
                    DBManager.WrapedLike(filter.FileNamePart),
                    DBManager.WrapedLike(filter.FileType)
                    );


            // The sort order tSysName, tFolderPath, tClientFname, nVer is required. The grouping
            // loop below starts a new computer, disk, folder or file whenever the current row's
            // key differs from the last one, so unsorted rows would split one group into several.
            OleDbCommand command =
                new OleDbCommand(
                    "select * from tbl_Recover where id_account = ? and tDateClient between ? and ? and tClientFname like ? and tSpace >= ? and tSpace <= ? order by tSysName, tFolderPath, tClientFname, nVer",
                    con
                    );

            command.Parameters.Add(new OleDbParameter("@id_account", account.id));
            // Both bounds are reduced to midnight by .Date before they are compared with
            // tDateClient in the BETWEEN.
            command.Parameters.Add(
                new OleDbParameter("@firstDate", filter.FirstDate.Date)
                );
            command.Parameters.Add(
                new OleDbParameter("@lastDate", filter.LastDate.Date)
                );
            command.Parameters.Add(
                new OleDbParameter("@filterPath", pathFilter)
                );
            command.Parameters.Add(
                new OleDbParameter("@minSize", filter.MinSize)
                );
            command.Parameters.Add(
                new OleDbParameter("@maxSize", filter.MaxSize)
                );

            // Rows are first copied into a typed tbl_Recover table so the reader and connection
            // can be closed before the tree is built.
            tbl_RecoverDataTable dataTable = new tbl_RecoverDataTable();
            OleDbDataReader dataReader = command.ExecuteReader();
            while (dataReader.Read())
            {
                tbl_RecoverRow row = dataTable.Newtbl_RecoverRow();
                row.id_account = Convert.ToInt32(dataReader["id_account"]);
                row.tVlistpk = dataReader["tVlistpk"].ToString();
                row.tDeltapk = dataReader["tDeltapk"].ToString();
                row.tClientFname = dataReader["tClientFname"].ToString();
                // A null tDateClient leaves that field of the typed row unset instead of failing
                // the conversion.
                if (dataReader["tDateClient"] != System.DBNull.Value)
                    row.tDateClient = Convert.ToDateTime(dataReader["tDateClient"]);

                row.tSpace = Convert.ToInt32(dataReader["tSpace"]);
                row.tSysName = dataReader["tSysName"].ToString();
                row.nVer = Convert.ToInt32(dataReader["nVer"]);
                row.tFolderPath = dataReader["tFolderPath"].ToString();
                dataTable.Addtbl_RecoverRow(row);
            }
            SysLog.Trace("End of backuped data reading...");
            dataReader.Close();
            con.Close();

            // These keys hold the group that is currently open. When a row's key differs from one
            // of them, the open lower-level objects are attached to their parents before new ones
            // are created.
            string computerName = string.Empty;
            string diskName = string.Empty;
            string folderPath = null;
            string fileName = string.Empty;
            int tmp = 0;
            string lastFileVlistPk = string.Empty;
            string lastFileDeltaPk = string.Empty;
            try
            {
                if (dataTable.Rows.Count > 0)
                {
                    SysLog.Trace("Creating SmallBackup objects...");
                    SmallBackup smallBackup = null;
                    Disk disk = null;
                    Folder folder = null;
                    _File file = null;
                    string folderPathToCompare;
                    foreach (tbl_RecoverRow row in dataTable.Rows)
                    {
                        lastFileVlistPk = row.tVlistpk;
                        lastFileDeltaPk = row.tDeltapk;
                        tmp++;
                        // Computer names are compared after Trim. A change of computer closes the
                        // open file, folder and disk into the previous SmallBackup and adds that
                        // SmallBackup to backups.
                        if (computerName != row.tSysName.ToString().Trim())
                        {
                            // computerName is empty only before the first row, so nothing is
                            // closed when the first row arrives.
                            if (computerName != string.Empty)
                            {
                                if (folder != null)
                                {
                                    folder.AddFile(file);
                                    disk.AddFolder(folder);
                                }
                                else
                                {
                                    disk.AddFile(file);
                                }
                                smallBackup.AddDisk(disk);
                                // Clearing diskName makes the disk check below open a new Disk for
                                // the new computer without adding the old disk a second time.
                                // Setting folderPath to null lets even a root-level path open a
                                // folder.
                                disk = null;
                                folder = null;
                                file = null;
                                diskName = string.Empty;
                                folderPath = null;
                                fileName = string.Empty;
                                backups =
                                    (SmallBackup[])Global.Attach(backups, smallBackup, typeof(SmallBackup));
                            }
                            computerName = row.tSysName.ToString().Trim();
                            smallBackup = new SmallBackup(computerName);
                        }
                        // The disk key is the first two characters of the trimmed folder path:
                        // "C:\Docs\" gives "C:". A path shorter than two characters makes
                        // Substring throw, and the catch then logs it.
                        if (diskName != row.tFolderPath.ToString().Trim().Substring(0, 2))
                        {
                            // The open folder and file from the previous disk are attached
                            // before that disk is added.
                            if (diskName != string.Empty)
                            {
                                if (folder != null)
                                {
                                    folder.AddFile(file);
                                    disk.AddFolder(folder);
                                }
                                else
                                {
                                    disk.AddFile(file);
                                }
                                smallBackup.AddDisk(disk);
                            }
                            diskName =
                                row.tFolderPath.ToString().Trim().Substring(0, 2);
                            disk = new Disk(diskName);

                            folder = null;
                            file = null;
                            // Set to null so the first path on the new disk, a root-level one
                            // included, opens a folder.
                            folderPath = null;
                            fileName = string.Empty;
                        }
                        // The folder key drops the three-character drive prefix and the final
                        // character. A root path such as "C:\" (length 3) gives an empty key.
                        // "C:\Docs\Work\" (length 13) gives Substring(3, 9), which is "Docs\Work".
                        if (row.tFolderPath.ToString().Trim().Length == 3)
                        {
                            folderPathToCompare = string.Empty;
                        }
                        else
                        {
                            folderPathToCompare =
                                row.tFolderPath.ToString().Trim().Substring(3, row.tFolderPath.ToString().Trim().Length - 4);
                        }
                        // A new folder key closes the open folder with its current file. The
                        // Folder is created from, and named by, the full tFolderPath, not the
                        // shortened key.
                        if (folderPath != folderPathToCompare)
                        {
                            if (folder != null)
                            {
                                folder.AddFile(file);
                                disk.AddFolder(folder);
                            }
                            folderPath = folderPathToCompare;
                            folder = new Folder(
                                row.tFolderPath,
                                account
                                );
                            folder.FolderName = row.tFolderPath;
                            // Clearing fileName makes the next check open a new file for the new
                            // folder, and skips adding the file that was already attached above.
                            fileName = string.Empty;
                        }
                        // Files are grouped by the name part of tClientFname, taken by ShortName.
                        // Each further row with the same name adds another FileVersion to the open
                        // file.
                        if (fileName != this.ShortName(row.tClientFname.ToString().Trim()))
                        {
                            if (fileName != string.Empty)
                            {
                                folder.AddFile(file);
                            }
                            fileName =
                                this.ShortName(
                                    row.tClientFname.ToString().Trim()
                                    );
                            file = new _File(fileName);
                            file.fullName = row.tClientFname;

                            file.AddVersion(
                                new FileVersion(
                                    row.tVlistpk,
                                    row.tDeltapk,
                                    row.tDateClient,
                                    row.tSpace,
                                    row.nVer
                                    )
                                );
                        }
                        else
                        {
                            file.AddVersion(
                                new FileVersion(
                                    row.tVlistpk,
                                    row.tDeltapk,
                                    row.tDateClient,
                                    row.tSpace,
                                    row.nVer
                                    )
                                );
                        }

                        // tmp counts the rows handled so far. On the last row the open file,
                        // folder and disk are attached, because no later key change will close
                        // them.
                        if (tmp == dataTable.Rows.Count)
                        {
                            folder.AddFile(file);
                            disk.AddFolder(folder);
                            smallBackup.AddDisk(disk);
                        }
                    }
                    // Adds the last computer's SmallBackup, which the loop closes only when a new
                    // computer appears.
                    backups =
                        (SmallBackup[])Global.Attach(backups, smallBackup, typeof(SmallBackup));
                }
            }
            catch (Exception ex)
            {
                SysLog.LogError(ex, "Error creating SmallBackup objects at GetBackupList()");
                SysLog.Trace(
                        string.Format(
                        "[{0}]; [{1}] : Error creating SmallBackup objects -> ",
                        lastFileVlistPk,
                        lastFileDeltaPk
                        ) + ex.Message
                    );
            }
            SysLog.Trace("SmallBackup objects have been created successfully");
            return backups;
        }
        /// <summary>
        /// Adds one "vlistpk|version" string per distinct tVlistpk of this account and machine to
        /// oldresult, and returns that same collection instance. With no matching rows the
        /// collection comes back unchanged.
        /// </summary>
        public StringCollection GetSelectedFilesForPC(
            string machine,
            Account account,
            StringCollection oldresult
            )
        {
            StringCollection res = oldresult;

            // Sorting by tVlistpk and then nVer keeps each key's rows together in ascending
            // version order. The last row of each group therefore carries the highest version.
            OleDbCommand selectCommand = new OleDbCommand(
                "select tVlistpk, nVer from tbl_Recover where id_account = ? and tSysName = ? order by 1, 2",
                DBManager.GetNewConnection()
                );
            selectCommand.Parameters.Add(new OleDbParameter("@id_account", account.id));
            selectCommand.Parameters.Add(new OleDbParameter("@machine", machine ?? string.Empty));
            // DataAdapter.Fill opens the closed connection itself and closes it again afterwards,
            // so no explicit Open or Close is needed here.
            OleDbDataAdapter dataAdapter = new OleDbDataAdapter(selectCommand);

            DataSet ds = new DataSet();
            dataAdapter.Fill(ds);
            if (ds.Tables[0].Rows.Count == 0) return res;
            string vlist = string.Empty;
            short ver = -1;
            string pkTmp = string.Empty;
            // Emits the previous key when the key changes and otherwise keeps overwriting ver.
            // Rows (A,1), (A,2), (B,1) yield "A|2" and "B|1". Convert.ToInt16 throws for versions
            // above 32767.
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                if (vlist != row["tVlistpk"].ToString())
                {
                    if (pkTmp != string.Empty) res.Add(pkTmp + ver.ToString());
                    pkTmp = row["tVlistpk"].ToString() + "|";
                    vlist = row["tVlistpk"].ToString();
                    ver = Convert.ToInt16(row["nVer"]);
                }
                else
                {
                    ver = Convert.ToInt16(row["nVer"]);
                }
            }
            // Emits the final group, which the loop itself never reaches a key change to close.
            res.Add(pkTmp + ver.ToString());
            return res;
        }
        /// <summary>
        /// Same as GetSelectedFilesForPC, limited to folder paths that start with the given folder
        /// text. Because of the trailing % in the pattern, subfolders are included.
        /// </summary>
        public StringCollection GetSelectedFilesForFolder(
            string machine,
            string folder,
            Account account,
            StringCollection oldresult
            )
        {
            StringCollection res = oldresult;

            OleDbCommand selectCommand = new OleDbCommand(
                "select tVlistpk, nVer from tbl_Recover where id_account = ? and tSysName = ? and tFolderPath like ? order by 1, 2",
                DBManager.GetNewConnection()
                );
            selectCommand.Parameters.Add(new OleDbParameter("@id_account", account.id));
            selectCommand.Parameters.Add(new OleDbParameter("@machine", machine ?? string.Empty));
            selectCommand.Parameters.Add(new OleDbParameter("@folder", folder + "%"));
            OleDbDataAdapter dataAdapter = new OleDbDataAdapter(selectCommand);

            DataSet ds = new DataSet();
            dataAdapter.Fill(ds);
            if (ds.Tables[0].Rows.Count == 0) return res;
            string vlist = string.Empty;
            short ver = -1;
            string pkTmp = string.Empty;
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                if (vlist != row["tVlistpk"].ToString())
                {
                    if (pkTmp != string.Empty) res.Add(pkTmp + ver.ToString());
                    pkTmp = row["tVlistpk"].ToString() + "|";
                    vlist = row["tVlistpk"].ToString();
                    ver = Convert.ToInt16(row["nVer"]);
                }
                else
                {
                    ver = Convert.ToInt16(row["nVer"]);
                }
            }
            res.Add(pkTmp + ver.ToString());
            return res;
        }
        /// <summary>
        /// Returns one text line per backup in tbl_historymaster for the account's login, sorted by
        /// start time. It returns null when there are no rows, and also when the query itself
        /// fails.
        /// </summary>
        public string[] GetBackupHistory(Account account)
        {
            string[] res = null;

            OleDbCommand selectCommand = new OleDbCommand(
                "select dStarted, iFilesTransferred, nBkpSize from tbl_historymaster where tUsername = ? order by dStarted",
                DBManager.GetNewConnection()
                );
            // Filters on tUsername, not id_account. UpdateDataTables is what fills that column for
            // existing rows.
            selectCommand.Parameters.Add(new OleDbParameter("@login", account.Login ?? string.Empty));
            OleDbDataAdapter dataAdapter = new OleDbDataAdapter(selectCommand);

            DataSet ds = new DataSet();
            try
            {
                dataAdapter.Fill(ds);
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    // The format indexes are out of argument order on purpose: {2} is nBkpSize and
                    // {1} is iFilesTransferred. A row (start, 12, 3400) reads "Transferred 3400 KB
                    // in 12 files".
                    string str = string.Format("Backup at {0}. Transferred {2} KB in {1} files", row[0].ToString(), Convert.ToInt32(row[1]), Convert.ToInt32(row[2]));
                    res =
                        (string[])Global.Attach(res, str, typeof(string));
                }
            }
            catch (Exception ex)
            {
                SysLog.LogError(ex, "Error retrieving history at GetBackupHistory()");
                SysLog.Trace(
                        "Error retrieving history: " + ex.Message
                        );
                SysLog.Trace(
                        "Error retrieving history: " + ex.Message
                        );
            }

            return res;
        }
        /// <summary>
        /// Удаление аккаунта
        /// </summary>
        /// <param name="callerForm">форма, из которой был произведен вызов</param>
        /// <param name="UserName">имя пользователя</param>
        /// <param name="Password">пароль пользователя</param>
        public bool DeleteAccount(
            Form callerForm,
            string UserName,
            string Password
            )
        {
            string errorMessage;
            // Authenticates against the server before deleting anything. Each failure result shows
            // its message and returns false, and any other result (OK) falls through to the local
            // delete.
            switch (AuthenticationUser(UserName, Password, out errorMessage))
            {
                case AuthenticationResult.NoInternetConnection:
                    ElriVia.Show(
                        callerForm,
                        errorMessage,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error
                        );
                    return false;
                case AuthenticationResult.ServerError:
                    ElriVia.Show(
                        callerForm,
                        SR.SS_LOGIN_SERVER_ERROR +
                        errorMessage,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error
                        );
                    return false;
                case AuthenticationResult.WrongLoginOrPassword:
                    ElriVia.Show(
                        callerForm,
                        SR.SS_LOGIN_PASSWORD_INCORRECT,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error
                        );
                    return false;
            }
            // The local delete logs its own errors and does not rethrow, so true here means
            // authentication passed, not that every table was cleared.
            DeleteAccount(new Account(UserName, Password));
            return true;
        }

        /// <summary>
        /// Removes every local row for account.id from thirteen tables and the registry entry for
        /// account.Login. All statements share one connection and run one after another. An
        /// exception partway leaves the earlier tables already cleared, and the catch only logs it.
        /// </summary>
        public void DeleteAccount(Account account)
        {
            try
            {
                SysLog.Trace(
                    string.Format(
                    "Delete account {0}...",
                    account.Login
                    )
                    );
                SysLog.Trace(
                    string.Format(
                    "Delete account {0}...",
                    account.Login
                    )
                    );

                OleDbConnection con =
                    DBManager.GetNewConnection();

                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }
                OleDbCommand command =
                    new OleDbCommand(
                        "delete from tbl_config where id_account = ?",
                        con
                        );
                // The command is new each time, so Clear has nothing to remove. The single id
                // parameter matches the one placeholder.
                command.Parameters.Clear();
                command.Parameters.Add(new OleDbParameter("@id_account", account.id));
                command.ExecuteNonQuery();

                command =
                    new OleDbCommand(
                        "delete from tbl_cache where id_account = ?",
                        con
                        );
                command.Parameters.Clear();
                command.Parameters.Add(new OleDbParameter("@id_account", account.id));
                command.ExecuteNonQuery();

                command =
                    new OleDbCommand(
                        "delete from tbl_dirlist where id_account = ?",
                        con
                        );
                command.Parameters.Clear();
                command.Parameters.Add(new OleDbParameter("@id_account", account.id));
                command.ExecuteNonQuery();

                command =
                    new OleDbCommand(
                        "delete from tbl_errorlog where id_account = ?",
                        con
                        );
                command.Parameters.Clear();
                command.Parameters.Add(new OleDbParameter("@id_account", account.id));
                command.ExecuteNonQuery();

                command =
                    new OleDbCommand(
                        "delete from tbl_excludedDirList where id_account = ?",
                        con
                        );
                command.Parameters.Clear();
                command.Parameters.Add(new OleDbParameter("@id_account", account.id));
                command.ExecuteNonQuery();

                command =
                    new OleDbCommand(
                        "delete from tbl_historymaster where id_account = ?",
                        con
                        );
                command.Parameters.Clear();
                command.Parameters.Add(new OleDbParameter("@id_account", account.id));
                command.ExecuteNonQuery();

                command =
                    new OleDbCommand(
                        "delete from tbl_liveBackupFilesToBeProcessed where id_account = ?",
                        con
                        );
                command.Parameters.Clear();
                command.Parameters.Add(new OleDbParameter("@id_account", account.id));
                command.ExecuteNonQuery();

                command =
                    new OleDbCommand(
                        "delete from tbl_processstatus where id_account = ?",
                        con
                        );
                command.Parameters.Clear();
                command.Parameters.Add(new OleDbParameter("@id_account", account.id));
                command.ExecuteNonQuery();

                command =
                    new OleDbCommand(
                        "delete from tbl_protect where id_account = ?",
                        con
                        );
                command.Parameters.Clear();
                command.Parameters.Add(new OleDbParameter("@id_account", account.id));
                command.ExecuteNonQuery();

                command =
                    new OleDbCommand(
                        "delete from tbl_Protectstatus where id_account = ?",
                        con
                        );
                command.Parameters.Clear();
                command.Parameters.Add(new OleDbParameter("@id_account", account.id));
                command.ExecuteNonQuery();

                command =
                    new OleDbCommand(
                        "delete from tbl_Recover where id_account = ?",
                        con
                        );
                command.Parameters.Clear();
                command.Parameters.Add(new OleDbParameter("@id_account", account.id));
                command.ExecuteNonQuery();

                command =
                    new OleDbCommand(
                        "delete from tbl_RecoveryMax where id_account = ?",
                        con
                        );
                command.Parameters.Clear();
                command.Parameters.Add(new OleDbParameter("@id_account", account.id));
                command.ExecuteNonQuery();

                command =
                    new OleDbCommand(
                        "delete from tbl_temp where id_account = ?",
                        con
                        );
                command.Parameters.Clear();
                command.Parameters.Add(new OleDbParameter("@id_account", account.id));
                // The registry entry is removed before the last delete runs, so it is gone even if
                // the tbl_temp delete then fails.
                Global.DeleteAsyncThreadsFromRegistry(account.Login);
                command.ExecuteNonQuery();

                // Closes only when the connection is still open.
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                SysLog.Trace(
                    string.Format(
                        "Deleting account {0}... complete",
                        account.Login
                        )
                    );
            }
            catch (Exception ex)
            {
                SysLog.LogError(ex, string.Format("Deleting account {0}... ", account.Login) + "at DeleteAccount()");
                SysLog.Trace(
                    string.Format(
                        "Deleting account {0}... error: {1}",
                        account.Login,
                        ex.Message
                        )
                    );
                SysLog.Trace(
                    string.Format(
                        "Deleting account {0}... error: {1}",
                        account.Login,
                        ex.Message
                        )
                    );
            }
        }
        /// <summary>
        /// Получить список закрытых от резервного копирования директорий
        /// </summary>
        public ExcludedFolder[] GetExcludedFolders(Account account)
        {
            // Reads the account's excluded-directory rows into a typed table and wraps each row in
            // an ExcludedFolder. With no rows it returns an empty array, not null.
            ExcludedFolder[] folders;

            OleDbConnection con = DBManager.GetNewConnection();

            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }
            OleDbCommand command = new OleDbCommand(
                "select * from tbl_ExcludedDirList where id_account = ?",
                con
                );
            command.Parameters.Add(new OleDbParameter("@id_account", account.id));
            OleDbDataReader dataReader = command.ExecuteReader();
            tbl_excludedDirListDataTable dataTable = new tbl_excludedDirListDataTable();
            tbl_excludedDirListRow row;
            while (dataReader.Read())
            {
                row = dataTable.Newtbl_excludedDirListRow();
                // Convert.ToInt32 throws on a null idcnt or foldersize, and that exception is not
                // caught in this method.
                row.id_account = Convert.ToInt32(dataReader["id_account"]);
                row.tdname = dataReader["tdname"].ToString();
                row.idcnt = Convert.ToInt32(dataReader["idcnt"]);
                row.foldersize = Convert.ToInt32(dataReader["foldersize"]);
                dataTable.Addtbl_excludedDirListRow(row);
            }
            con.Close();
            dataReader.Close();

            folders = new ExcludedFolder[dataTable.Rows.Count];
            int k = -1;
            foreach (tbl_excludedDirListRow r in dataTable.Rows)
            {
                k++;
                folders[k] = new ExcludedFolder(r);
            }
            return folders;
        }
        /// <summary>
        /// Удаляет директорию из списка
        /// </summary>
        public void RemoveFolderFromExcludedList(ExcludedFolder folder)
        {
            try
            {
                // The deletion itself is done by ExcludedFolder.Delete. This method only logs the
                // outcome and does not rethrow, so the caller cannot tell success from failure.
                folder.Delete();
                SysLog.Trace(
                    string.Format(
                    "Folder {0} has been removed from Folder Excluded List",
                    folder.FolderName
                    )
                );
            }
            catch (Exception ex)
            {
                SysLog.LogError(ex, string.Format("Error removing folder {0} from Folder Excluded List ", folder.FolderName) + "at RemoveFolderFromExcludedList()");
                SysLog.Trace(
                        string.Format(
                        "Error removing folder {0} from Folder Excluded List: {1}",
                        folder.FolderName,
                        ex.Message
                        )
                    );
                SysLog.Trace(
                        string.Format(
                        "Error removing folder {0} from Folder Excluded List: {1}",
                        folder.FolderName,
                        ex.Message
                        )
                    );
            }
        }
        /// <summary>
        /// Изменить пароль
        /// </summary>
        public Account ChangePassword(
            ContainerControl callerControl,
            Account account,
            string OldPassword,
            string NewPassword,
            out string pErrorInformation
            )
        {
            // Every path returns the same account instance that was passed in. The outcome is
            // reported only through pErrorInformation.
            try
            {
                if (!InternetConnection.CheckInternetConnection())
                {
                    pErrorInformation = SR.GLOB_NO_INTERNET;
                    return account;
                }

                // The old password is checked against the copy held in memory, with no server
                // call, before anything is sent.
                if (account.Password != OldPassword)
                {
                    pErrorInformation =
                        SR.SOSCL_CHANGE_PASS_WRONG_PASS;
                }
                else
                {
                    using (
                        WaitBox box =
                            WaitBox.ShowBox(
                            SR.SOSCL_CHANGE_PASS,
                            parentForm
                            ))
                    {
                        // The server receives the current in-memory password for authorization,
                        // together with the new one.
                        string res =
                            WS.GetConfig().changepwd(
                            account.Login,
                            account.Password,
                            NewPassword
                            );
                        // The reply text "Changed" is the only success signal. On success just the
                        // in-memory account.Password is updated, because this method writes
                        // nothing to tbl_config.
                        if (res == "Changed")
                        {
                            account.Password = NewPassword;
                        }
                        else
                        {
                            ElriVia.Show(
                                callerControl,
                                "Error changing password",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning
                            );
                        }
                        // The raw server reply is returned even on success, so a caller sees
                        // "Changed" rather than an empty string.
                        pErrorInformation = res;
                    }
                }
                return account;
            }
            catch (Exception ex)
            {
                pErrorInformation = ex.Message;
                SysLog.Trace(
                        "Error changing account's password: " + ex.Message
                        );
                SysLog.Trace(
                        "Error changing account's password: " + ex.Message
                        );
                SysLog.LogError(ex, "Error changing account's password at ChangePassword()");
                return account;
            }
        }

        /// <summary>
        /// Gets the URL to use to upgrade to a premium plan.
        /// </summary>
        private static string GetUpgradeURL(Account account)
        {
            // The password is encrypted by the user web service, so this needs a network round
            // trip and a current WS setup.
            string encPassword = WS.GetUserServices().EncryptString(account.Password);
            // Without a configured upgrade URL a built-in address with uid and kid placeholders is
            // used. A configured base gets "?uid={0}&kid={1}" appended, so "X" becomes
            // "X?uid=<login>&kid=<encrypted password>".
            string fmt = AppSettings.UrlUpgrade;
            if (fmt == null)
                fmt = "https://secure.backup-provider.example/UMS/Accounts/Upgrade.aspx?uid={0}&kid={1}";
            else
                fmt += "?uid={0}&kid={1}";
            return string.Format(fmt, account.Login, encPassword);
        }

        /// <summary>
        /// Открыть страницу Upgrade account в браузере
        /// </summary>
        public void UpgradeAccount(Account account)
        {
            // Same URL as UpgradeAccountSpace, but launched through ExplorerProcess instead of
            // Process.Start.
            ExplorerProcess process = new ExplorerProcess(GetUpgradeURL(account));
            process.Start();
        }
        /// <summary>
        /// отправить тестовый email
        /// </summary>
        public void SendTestEmail(ContainerControl callerControl, string ToAddress)
        {
            // Without an internet connection an error is shown and nothing is sent.
            if (!InternetConnection.CheckInternetConnection())
            {
                ElriVia.Show(
                    callerControl,
                    SR.GLOB_NO_INTERNET,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                    );
                return;
            }
            using (
                WaitBox box =
                    WaitBox.ShowBox(
                    SR.SOSCL_SEND_TEST_EMAIL,
                    parentForm
                    )
                        )
            {
                try
                {
                    string res = string.Empty;
                    // Each "VALSAFEN" in the text is replaced with the configured application name.
                    string subject = "VALSAFEN Backup Reports - Test".Replace("VALSAFEN", AppSettings.ApplicationName);
                    string subject1 = "DorbeVex Report ".Replace("VALSAFEN", AppSettings.ApplicationName);
                    string msg = SR.SOSCL_SEND_TEST_EMAIL_BODY.Replace("VALSAFEN", AppSettings.ApplicationName);
                    // The second subject argument gets the current local date and time appended,
                    // so repeated tests carry different subjects. The server's reply comes back in
                    // res and is only written to the trace log.
                    WS.GetUtilities().sendEmail2(ToAddress, subject, subject1 + DateTime.Now.ToString(), msg, false, out res);

                    SysLog.Trace(
                            string.Format(
                           "Send testing email: url - {0}; email - {1}; from server - {2}",
                            WS.ServerUrl,
                            ToAddress,
                            res
                            )
                        );
                }
                catch (Exception ex)
                {
                    SysLog.LogError(ex, "Error sending testing email at SendTestEmail()");
                    SysLog.Trace(
                            "Error sending testing email: " + ex.Message
                            );
                }
            }
        }
        /// <summary>
        /// Аутентификация пользователя
        /// </summary>
        public AuthenticationResult AuthenticationUser(
            string Login,
            string Password,
            out string ErrorMessage
            )
        {
            // Overload for callers without a status label. Passing null skips every label update.
            return AuthenticationUser(
                Login,
                Password,
                null,
                out ErrorMessage
                );
        }
        /// <summary>
        /// Аутентификация пользователя
        /// </summary>
        /// <param name="infoLabel">Label для отображения информации</param>
        public AuthenticationResult AuthenticationUser(
            string Login,
            string Password,
            Label infoLabel,
            out string errorMessage
            )
        {
            // Resolves the account's server, rebuilds the web services for it and authenticates
            // there. If the first attempt throws, it repeats the whole lookup and authentication
            // once before reporting ServerError.
            SysLog.Trace("User authentication");
            if (!InternetConnection.CheckInternetConnection())
            {
                errorMessage = SR.GLOB_NO_INTERNET;
                return AuthenticationResult.NoInternetConnection;
            }
            if (infoLabel != null)
            {
                infoLabel.Text =
                    SR.SOSCL_USER_AUTHENTICATION;
                infoLabel.Invalidate();
                infoLabel.Update();
                infoLabel.TopLevelControl.Invalidate();
                infoLabel.TopLevelControl.Update();
            }

            try
            {
                // определяем url-сервера на котором находятся данные аккаунта
                string ipToUse = GlobalURL.GetGlobalAddress(Login, infoLabel, out errorMessage);

                // An empty address with no error text means the lookup found no account for this
                // login, which is reported as a wrong login or password. An empty address with
                // error text is reported as a server error.
                if (ipToUse == string.Empty)
                {
                    if (errorMessage == string.Empty)
                    {
                        return AuthenticationResult.WrongLoginOrPassword;
                    }
                    return AuthenticationResult.ServerError;
                }
                
                // аутентификация на найденном сервере
                WS.ReCreateWebServices(ipToUse);
                WSAuthetication.auth autentication = WS.GetAutentication();

                // Authenticates against the web services rebuilt for the found server. The
                // catch below looks the server up again and retries once.
                IAsyncResult asyncResult = autentication.BeginAuthenticate(Login, Password, null, null);

                // Pumps UI messages until the asynchronous call finishes, as in
                // CreateAccount_NewServer.
                while (!asyncResult.IsCompleted)
                    Application.DoEvents();

                if (autentication.EndAuthenticate(asyncResult))
                {
                    return AuthenticationResult.OK;
                }
                else
                {
                    return AuthenticationResult.WrongLoginOrPassword;
                }
            }
            catch (Exception ex)
            {
                // The first exception's message is kept only until the retry's lookup overwrites
                // errorMessage through its out parameter.
                errorMessage = ex.Message;
                SysLog.LogError(ex, "Cannot authenticate user");

                try
                {
                    // The retry looks up the address again instead of reusing the first one, so a
                    // changed server assignment can take effect. Unlike the first attempt, it does
                    // not test the address for empty before using it.
                    string ipToUse = GlobalURL.GetGlobalAddress(Login, infoLabel, out errorMessage);
                    WS.ReCreateWebServices(ipToUse);
                    WSAuthetication.auth autentication = WS.GetAutentication();
                    IAsyncResult asyncResult = autentication.BeginAuthenticate(Login, Password, null, null);

                    while (!asyncResult.IsCompleted)
                        Application.DoEvents();

                    if (autentication.EndAuthenticate(asyncResult))
                    {
                        return AuthenticationResult.OK;
                    }
                    return AuthenticationResult.WrongLoginOrPassword;
                }
                catch (Exception ex1)
                {
                    SysLog.LogError(ex1, "Error initializing with url ev6.backup-provider.example at AuthenticationUser()");
                    errorMessage = ex1.Message;
                    // A failed retry always reports ServerError, carrying the retry's exception
                    // message.
                    return AuthenticationResult.ServerError;
                }
            }
        }

        /// <summary>
        /// Получить короткое имя файла
        /// </summary>
        private string ShortName(string FullName)
        {
            // FileInfo.Name returns the last path segment: "C:\Docs\a.txt" gives "a.txt". A name
            // with characters invalid in a path makes the FileInfo constructor throw.
            FileInfo fio = new FileInfo(FullName);
            return fio.Name;
        }

        /// <summary>
        /// Получить пароль учетной записи
        /// </summary>
        public string GetAccountPassword(string Login)
        {
            // Returns the decrypted stored password, or empty text when no tbl_config row matches,
            // the value is null, or decryption throws (the last case is logged).
            string password = string.Empty;
            OleDbConnection con = DBManager.GetNewConnection();

            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }
            OleDbCommand command = new OleDbCommand(
                "select tpassword from tbl_config where tusername = ?",
                con
                );
            command.Parameters.Add(new OleDbParameter("@login", Login));
            // ExecuteScalar returns the first column of the first row, so if several rows share
            // the login, only the first one counts.
            object obj = command.ExecuteScalar();
            con.Close();
            if ((obj != DBNull.Value) && (obj != null))
            {
                try
                {
                    password = Global.DecryptPassword(obj.ToString().Trim());
                }
                catch (Exception ex)
                {
                    SysLog.LogError(ex, "Error decrypting password at GetAccountPassword()");
                }
            }
            return password;
        }
        /// <summary>
        /// Метод возвращает все версии файла, к которым можно сделать восстановление
        /// </summary>
        /// <param name="version">Версия файла, в которую входит возвращаемая версия</param>

        public FileVersion[] GetFileVersions(FileVersion version)
        {
            // Stays null when the second query returns no rows.
            FileVersion[] versions = null;

            string login;
            string filename;
            string computer;

            OleDbConnection con =
                DBManager.GetNewConnection();

            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }
            // The first query finds the user, file and computer that own the given version key.
            // Read's result is not checked, so a key missing from tbl_Recover makes GetString
            // throw. GetString also throws on null columns.
            OleDbCommand command =
                new OleDbCommand(
                    "select tUserName, tClientFname, tSysName from tbl_Recover where tVlistpk = ?",
                    con
                    );
            command.Parameters.Add(new OleDbParameter("@listPk", version.VlistPK));
            OleDbDataReader dataReader = command.ExecuteReader();
            dataReader.Read();
            login = dataReader.GetString(0);
            filename = dataReader.GetString(1);
            computer = dataReader.GetString(2);
            dataReader.Close();
            con.Close();
            command.Parameters.Clear();

            // The connection was closed above and is reopened for this second query. It lists
            // every version row of the same file on the same computer, whatever its vlist key.
            command =
                new OleDbCommand(
                "select * from tbl_Recover where tUserName = ? and  tClientFname = ? and tSysName = ? order by tVlistpk, nVer, tDeltapk",
                con
                );
            command.Parameters.Add(new OleDbParameter("@login", login));
            command.Parameters.Add(new OleDbParameter("@filename", filename));
            command.Parameters.Add(new OleDbParameter("@computer", computer));
            con.Open();
            dataReader = command.ExecuteReader();
            while (dataReader.Read())
            {
                // Ordinal positions come from "select *", so they depend on tbl_Recover's physical
                // column order: 1 is the vlist key, 2 the delta key, 4 the client date, 5 the size
                // and 7 the version.
                FileVersion fileVersion = new FileVersion(
                    dataReader.GetString(1),
                    dataReader.GetString(2),
                    dataReader.GetDateTime(4),
                    Convert.ToInt32(dataReader.GetValue(5)),
                    Convert.ToInt32(dataReader.GetValue(7)) // version number
                    );
                versions =
                    (FileVersion[])Global.Attach(versions, fileVersion, typeof(FileVersion));
            }
            dataReader.Close();
            con.Close();
            return versions;
        }
        /// <summary>
        /// Read list of all file versions for current folder (with all subfolders)
        /// </summary>
        public StringCollection GetVListPKForFolderFiles(
            string FolderName,
            string ComputerName,
            Account account
            )
        {
            StringCollection res =
                new StringCollection();

            OleDbConnection con =
                DBManager.GetNewConnection();

            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }
            OleDbCommand command =
                new OleDbCommand(
                "select tVlistpk, nVer from tbl_Recover where id_account = ? and tFolderPath like ? and tSysname = ? order by 1, 2",
                con
                );
            command.Parameters.Add(new OleDbParameter("@id_account", account.id));
            // The % after the folder name makes this a prefix match, so files in subfolders are
            // included, as the summary says.
            command.Parameters.Add(new OleDbParameter("@folder", FolderName + "%"));
            command.Parameters.Add(new OleDbParameter("@Sysname", ComputerName));
            OleDbDataReader dataReader = command.ExecuteReader();
            string currentFileVersion = string.Empty;
            Int32 versionNumber = -1;
            while (dataReader.Read())
            {
                if (currentFileVersion != dataReader.GetString(0))
                {
                    if (currentFileVersion != string.Empty)
                        res.Add(currentFileVersion + "|" + versionNumber.ToString());
                    currentFileVersion = dataReader.GetString(0);
                    versionNumber = dataReader.GetInt32(1);
                }
            }
            // This final add runs even when the reader returned nothing, which puts the string
            // "|-1" into the result.
            res.Add(currentFileVersion + "|" + versionNumber.ToString());

            con.Close();
            return res;
        }
        /// <summary>
        /// Синхронизирует локальные данные с данными на сервере
        /// </summary>
        public Account UpdateAccount(Account account)
        {
            // Refreshes the account's space, dates and file count from the server into tbl_config.
            // Both web requests start together, and a cancellable WaitBox is shown until both
            // finish. Each reply is then applied in its own try block, so one failing does not
            // stop the other.
            WSPrecess1.wsprocess1 process = WS.GetProcess();

            SysLog.Trace(
                    "Call WS.Process.BeginGetDetails with login: " + account.Login
                    );
            IAsyncResult result =
                process.BeginGetDetails(
                account.Login,
                null,
                null
                );
            SysLog.Trace(
                    "Call WS.Process.Begingetusedspace with login: " + account.Login
                    );
            IAsyncResult result1 =
                process.Begingetusedspace(
                account.Login,
                account.Password,
                null,
                null
                );

            // The WaitBox receives both async results so its cancel button can abort the requests.
            // A cancelled request later surfaces from the End call as a WebException with status
            // RequestCanceled.
            using (
                WaitBox box =
                    WaitBox.ShowBoxWithCancel(
                    SR.SOSCL_UPDATE_ACCOUNT,
                    parentForm,
                    true, // isWebServices
                    result, result1
                    )
                        )
            {
                // Waits until both requests are complete, pumping UI messages meanwhile. The using
                // block closes the box once both are done.
                while (!result.IsCompleted || !result1.IsCompleted)
                {
                    Application.DoEvents();
                }
            }

            try
            {
                string res = process.EndGetDetails(result);
                GetDetails(account, res);
            }
            catch (WebException wex)
            {
                // Cancellation by the user is only logged. Every other web failure is also shown
                // to the user.
                if (wex.Status == WebExceptionStatus.RequestCanceled)
                {
                    SysLog.LogError(wex, "EndGetDetails() web-service at UpdateAccount() was cancelled by user");
                }
                else
                {
                    SysLog.LogError(wex, "Exception of EndGetDetails() at UpdateAccount()");
                    ElriVia.Show(
                        null,
                        "Error updating information about account from the server: " + wex.Message,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error
                        );
                }
            }
            catch (Exception ex)
            {
                SysLog.LogError(ex, "Exception of Endgetusedspace() at UpdateAccount()");
                ElriVia.Show(
                    null,
                    "Error updating information about account from the server: " + ex.Message,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                    );
            }
            // This runs after GetDetails on purpose. GetDetails writes tUsedSpace from the details
            // reply, and GetUsedSpaceCallback then overwrites it with the dedicated used-space
            // reply, so when both succeed the latter value is the one kept.
            try
            {
                string res = process.Endgetusedspace(result1);
                GetUsedSpaceCallback(
                account,
                res
                );
            }
            catch (WebException wex)
            {
                if (wex.Status == WebExceptionStatus.RequestCanceled)
                {
                    SysLog.LogError(wex, "Endgetusedspace() web-service at UpdateAccount() was cancelled by user");
                }
                else
                {
                    SysLog.LogError(wex, "Exception of Endgetusedspace() at UpdateAccount()");
                    ElriVia.Show(
                        null,
                        "Error updating information about account from the server: " + wex.Message,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error
                        );
                }
            }
            catch (Exception ex)
            {
                SysLog.LogError(ex, "Exception of Endgetusedspace() at UpdateAccount()");
                ElriVia.Show(
                    null,
                    "Error updating information about account from the server: " + ex.Message,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                    );
            }

            // Returns a new Account built from the login and password instead of the instance that
            // was passed in.
            Account result3 = new Account(
                account.Login,
                account.Password
                );
            return result3;
        }
        /// <summary>
        /// Обработка ответа на запрос об информации об аккаунте
        /// </summary>
        private void GetDetails(Account account, string strDetails)
        {
            // Uses the same '?'-separated layout as account creation. It reads indexes 1, 3, 5 and
            // 6, so a shorter reply throws inside the try and is logged and shown rather than
            // propagated.
            try
            {
                char[] sep = { '?' };
                string[] details = strDetails.Split(sep);

                OleDbConnection con =
                    DBManager.GetNewConnection();

                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }

                // Updates the tbl_config row by id_account with positional parameters in the order
                // space, used space, end date, file count and id.
                OleDbCommand command = new OleDbCommand(
                    "update tbl_config set tAccSpace = ?, tUsedSpace = ?, dAccToDate = ?, iTotFiles = ? where id_account = ?",
                    con
                    );
                command.Parameters.Add(new OleDbParameter("@tAccSpace", details[1]));
                command.Parameters.Add(new OleDbParameter("@tUsedSpace", details[3]));
                command.Parameters.Add(new OleDbParameter("@dAccToDate", Convert.ToDateTime(details[5])));
                command.Parameters.Add(new OleDbParameter("@iTotFiles", details[6]));
                command.Parameters.Add(new OleDbParameter("@id_account", account.id));
                command.ExecuteNonQuery();
                con.Close();
            }
            catch (Exception ex)
            {
                SysLog.LogError(ex, "Error updating information about account from the server in GetUsedSpaceCallback()");
                ElriVia.Show(
                        null,
                        "Error updating information about account from the server: " + ex.Message,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error
                        );
            }
        }
        /// <summary>
        /// Обработка ответа на запрос об объеме использованного пространства
        /// в резервной копии
        /// </summary>
        private void GetUsedSpaceCallback(Account account, string strDetails)
        {
            // Stores the raw used-space reply text as it is, with no parsing. Errors are logged
            // and shown, not rethrown.
            try
            {
                SysLog.Trace("Get Account used space: " + strDetails);

                OleDbConnection con =
                    DBManager.GetNewConnection();

                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }

                OleDbCommand command = new OleDbCommand(
                    "update tbl_config set tUsedSpace = ? where id_account = ?",
                    con
                    );
                command.Parameters.Add(new OleDbParameter("@tUsedSpace", strDetails));
                command.Parameters.Add(new OleDbParameter("@id_account", account.id));
                command.ExecuteNonQuery();
                con.Close();
            }
            catch (Exception ex)
            {
                SysLog.LogError(ex, "Error updating information about account from the server in GetUsedSpaceCallback()");
                ElriVia.Show(
                        null,
                        "Error updating information about account from the server: " + ex.Message,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error
                        );
            }
        }
        /// <summary>
        /// Returns true when at least one tbl_dirlist row for the account has exactly this
        /// directory name. The comparison is whatever the database applies to "=", with no prefix
        /// or subfolder matching.
        /// </summary>
        public bool IsFolderProtected(
            string Folder,
            Account account
            )
        {
            OleDbConnection con =
                DBManager.GetNewConnection();

            OleDbCommand command =
                new OleDbCommand(
                "select count(*) from tbl_dirlist where id_account = ? and tdname = ?",
                con
                );

            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }

            command.Parameters.Add(new OleDbParameter("@id_account", account.id));
            command.Parameters.Add(new OleDbParameter("@folder", Folder));
            // Convert.ToInt16 throws OverflowException when the count exceeds 32767.
            int tmp = Convert.ToInt16(command.ExecuteScalar());

            con.Close();

            return tmp > 0;
        }
        /// <summary>
        /// Обновляет данные в локальной базе сообразно данным на сервере
        /// </summary>
        public void UpdateDataTables(Account account)
        {
            OleDbConnection con =
                DBManager.GetNewConnection();

            OleDbCommand command = new OleDbCommand();

            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }
            command.Connection = con;

            command.CommandText =
                "update tbl_cache set tUsername = ? where id_account = ?";
            command.Parameters.Add(
                new OleDbParameter("@parameter", account.Login));
            command.Parameters.Add(new OleDbParameter("@id_account", account.id));
            command.ExecuteNonQuery();
            command.Parameters.Clear();

            command.CommandText =
                "update tbl_dirlist set tuname = ? where id_account = ?";
            command.Parameters.Add(
                new OleDbParameter("@parameter", account.Login));
            command.Parameters.Add(new OleDbParameter("@id_account", account.id));
            command.ExecuteNonQuery();
            command.Parameters.Clear();

            command.CommandText =
                "update tbl_errorlog set tusername = ? where id_account = ?";
            command.Parameters.Add(
                new OleDbParameter("@parameter", account.Login));
            command.Parameters.Add(new OleDbParameter("@id_account", account.id));
            command.ExecuteNonQuery();
            command.Parameters.Clear();

            command.CommandText =
                "update tbl_excludedDirList set tuname = ? where id_account = ?";
            command.Parameters.Add(
                new OleDbParameter("@parameter", account.Login));
            command.Parameters.Add(new OleDbParameter("@id_account", account.id));
            command.ExecuteNonQuery();
            command.Parameters.Clear();

            command.CommandText =
                "update tbl_historymaster set tUsername = ? where id_account = ?";
            command.Parameters.Add(
                new OleDbParameter("@parameter", account.Login));
            command.Parameters.Add(new OleDbParameter("@id_account", account.id));
            command.ExecuteNonQuery();
            command.Parameters.Clear();

            command.CommandText =
                "update tbl_liveBackupFilesToBeProcessed set tUsername = ? where id_account = ?";
            command.Parameters.Add(
                new OleDbParameter("@parameter", account.Login));
            command.Parameters.Add(new OleDbParameter("@id_account", account.id));
            command.ExecuteNonQuery();
            command.Parameters.Clear();

            command.CommandText =
                "update tbl_processstatus set tUsername = ? where id_account = ?";
            command.Parameters.Add(
                new OleDbParameter("@parameter", account.Login));
            command.Parameters.Add(new OleDbParameter("@id_account", account.id));
            command.ExecuteNonQuery();
            command.Parameters.Clear();

            // Only rows whose user name is still null are filled here, so rows already carrying a
            // name keep it. The same holds for tbl_Recover, while the other tables are
            // overwritten.
            command.CommandText =
                "update tbl_protect set tUsername = ? where id_account = ? and tUsername is null";
            command.Parameters.Add(
                new OleDbParameter("@parameter", account.Login));
            command.Parameters.Add(new OleDbParameter("@id_account", account.id));
            command.ExecuteNonQuery();
            command.Parameters.Clear();

            command.CommandText =
                "update tbl_Protectstatus set tUserName = ? where id_account = ?";
            command.Parameters.Add(
                new OleDbParameter("@parameter", account.Login));
            command.Parameters.Add(new OleDbParameter("@id_account", account.id));
            command.ExecuteNonQuery();
            command.Parameters.Clear();

            command.CommandText =
                "update tbl_Recover set tUserName = ? where id_account = ? and tUserName is null";
            command.Parameters.Add(
                new OleDbParameter("@parameter", account.Login));
            command.Parameters.Add(new OleDbParameter("@id_account", account.id));
            command.ExecuteNonQuery();
            command.Parameters.Clear();

            command.CommandText =
                "update tbl_RecoveryMax set tUsername = ? where id_account = ?";
            command.Parameters.Add(
                new OleDbParameter("@parameter", account.Login));
            command.Parameters.Add(new OleDbParameter("@id_account", account.id));
            command.ExecuteNonQuery();

            con.Close();
        }

        /// <summary>
        /// получение списка компьютеров для учетной записи
        /// </summary>
        public string[] GetComputersList(Int64 accountID)
        {
            try
            {
                SysLog.Trace("Start get list of computers from database.");
                OleDbConnection con = DBManager.GetNewConnection();
                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }
                // The account id is formatted straight into the SQL. As an Int64 it always formats
                // as plain digits, so no parameter is needed for it.
                OleDbDataAdapter dataAdapter = new OleDbDataAdapter(
                        string.Format("select distinct tSysName from tbl_Recover where id_account = {0} order by tSysName", accountID),
                        con
                        );
                DataSet ds = new DataSet();
                dataAdapter.Fill(ds);
                if (con.State == ConnectionState.Open) con.Close();
                // On any failure an empty array is returned instead of null, so callers can loop
                // over the result without a null check.
                SysLog.Trace("receive " + ds.Tables[0].Rows.Count + " computes from database.");
                string[] res = new string[ds.Tables[0].Rows.Count];
                int i = -1;
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    i++;
                    res[i] = row["tSysName"].ToString();
                }
                return res;
            }
            catch (Exception ex)
            {
                SysLog.LogError(ex, "Error getting computer list in GetComputersList()");
                return new string[0];
            }
        }
        /// <summary>
        /// Получить список папок для восстановления
        /// </summary>
        /// <param name="account">Учетная запись</param>
        /// <param name="parentFolder">Родительская папка</param>
        /// <param name="machine">Машина</param>
        public RecoverObject[] GetFoldersList(Account account, string parentFolder, string machine)
        {
            OleDbConnection con = DBManager.GetNewConnection();

            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }
            OleDbCommand selectCommand = new OleDbCommand(
                "select distinct tFolderPath from tbl_Recover where id_account = ? and tFolderPath like ? and tSysName = ? order by 1",
                con
                );
            selectCommand.Parameters.Add(new OleDbParameter("@id_account", account.id));
            // Matches paths starting with the parent followed by a backslash, so every deeper
            // level is returned too. The loop below reduces each path to its first segment under
            // the parent.
            selectCommand.Parameters.Add(new OleDbParameter("@folder", parentFolder + "\\" + "%"));
            selectCommand.Parameters.Add(new OleDbParameter("@machine", machine ?? string.Empty));
            OleDbDataAdapter dataAdapter = new OleDbDataAdapter(selectCommand);
            DataSet ds = new DataSet();
            dataAdapter.Fill(ds);
            if (con.State == ConnectionState.Open) con.Close();
            RecoverObject[] result = null;
            if (ds.Tables[0].Rows.Count == 0) return null;
            RecoverObject obj;
            bool found;
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                obj = new RecoverObject();
                obj.machine = machine;
                // With parent "C:", the path "C:\Docs\Work\" gives "Docs". The path "C:\" gives an
                // empty name and is skipped, because it holds files directly in the parent.
                obj.shortName = this.GetShortName(parentFolder, row["tFolderPath"].ToString());
                if (obj.shortName.Length > 0)
                {
                    obj.fullName = parentFolder + "\\" + obj.shortName;
                    if (result == null)
                    {
                        result = (RecoverObject[])Global.Attach(result, obj, typeof(RecoverObject));
                    }
                    else
                    {
                        found = false;
                        // Several deeper paths share one first segment, so a linear scan with the
                        // culture-sensitive, case-sensitive String.Compare keeps only the first
                        // object for each name.
                        foreach (RecoverObject r in result)
                        {
                            if (String.Compare(r.shortName, obj.shortName) == 0)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found) result = (RecoverObject[])Global.Attach(result, obj, typeof(RecoverObject));

                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Получить список файлов для восстановления
        /// </summary>
        /// <param name="account">Учетная запись</param>
        /// <param name="parentFolder">Папка</param>
        /// <param name="machine">Машина</param>
        public _File[] GetFilesList(Account account, string parentFolder, string machine)
        {
            OleDbConnection con = DBManager.GetNewConnection();

            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }
            OleDbCommand selectCommand = new OleDbCommand(
                "select * from tbl_Recover where id_account = ? and tFolderPath = ? and tSysName = ? order by tClientFname, nVer",
                con
                );
            selectCommand.Parameters.Add(new OleDbParameter("@id_account", account.id));
            // An exact match, not LIKE, so subfolders are excluded. The stored path is expected to
            // end in a backslash.
            selectCommand.Parameters.Add(new OleDbParameter("@folder", parentFolder + "\\"));
            selectCommand.Parameters.Add(new OleDbParameter("@machine", machine ?? string.Empty));
            OleDbDataAdapter dataAdapter = new OleDbDataAdapter(selectCommand);
            DataSet ds = new DataSet();
            dataAdapter.Fill(ds);
            if (con.State == ConnectionState.Open) con.Close();
            _File[] result = null;
            string currentFileName = string.Empty;
            _File currentFile = null;
            if (ds.Tables[0].Rows.Count == 0) return null;
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                if (currentFileName != row["tClientFname"].ToString())
                {
                    if (currentFile != null) result = (_File[])Global.Attach(result, currentFile, typeof(_File));
                    currentFileName = row["tClientFname"].ToString();
                    currentFile = new _File(
                        currentFileName
                        );
                }
                // Unlike GetBackupList, tDateClient is converted without a null check here, so a
                // null date throws InvalidCastException, which this method does not catch.
                currentFile.AddVersion(
                    new FileVersion(
                        row["tVlistpk"].ToString(),
                        row["tDeltapk"].ToString(),
                        Convert.ToDateTime(row["tDateClient"]),
                        Convert.ToInt32(row["tSpace"]),
                        Convert.ToInt16(row["nVer"])
                        )
                    );
            }
            // Adds the last open file, since no later name change closes it inside the loop.
            result = (_File[])Global.Attach(result, currentFile, typeof(_File));
            return result;
        }
        /// <summary>
        /// Get list of disk tags
        /// </summary>
        /// <param name="account">Учетная запись</param>
        /// <param name="machine">Имя машины</param>
        public string[] GetDisksList(Account account, string machine)
        {
            OleDbConnection con = DBManager.GetNewConnection();

            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }
            // The connection stays open across both queries and is closed only after the second
            // Fill.
            OleDbCommand selectCommand = new OleDbCommand(
                "select distinct LEFT(tFolderPath, 2) AS Folder  from tbl_Recover where id_account = ? and tSysName = ? and tFolderPath like '%:%' order by 1",
                con
                );
            selectCommand.Parameters.Add(new OleDbParameter("@id_account", account.id));
            selectCommand.Parameters.Add(new OleDbParameter("@machine", machine ?? string.Empty));
            OleDbDataAdapter dataAdapter = new OleDbDataAdapter(selectCommand);
            DataSet ds = new DataSet();
            dataAdapter.Fill(ds);
            string[] result = new string[ds.Tables[0].Rows.Count];
            int i = -1;
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                i++;
                result[i] = row["Folder"].ToString();
            }
            selectCommand = new OleDbCommand(
                "select distinct tFolderPath AS Folder from tbl_Recover where id_account = ? and tSysName = ? and tFolderPath not like '%:%' order by 1",
                con
                );
            selectCommand.Parameters.Add(new OleDbParameter("@id_account", account.id));
            selectCommand.Parameters.Add(new OleDbParameter("@machine", machine ?? string.Empty));
            dataAdapter = new OleDbDataAdapter(selectCommand);
            // Clear removes the first query's rows. The second Fill adds its rows to the same
            // table because it reuses the column alias "Folder", so Tables[0] then holds only the
            // colon-less paths.
            ds.Clear();
            dataAdapter.Fill(ds);
            if (con.State == ConnectionState.Open) con.Close();

            string tmpStr = string.Empty;
            char[] tmpArray = { '\\' };
            string[] u;
            foreach (DataRow r in ds.Tables[0].Rows)
            {
                // Splitting "\Data\Sub\" on backslashes gives "", "Data", "Sub", "", so index 1 is
                // the top-level name and "\Data" is added. A path with no backslash makes u[1]
                // throw.
                u = r["Folder"].ToString().Split(tmpArray);
                // Removes repeats only when they are consecutive, which works because the query
                // sorts by path.
                if (tmpStr != u[1])
                {
                    tmpStr = u[1];
                    result = (string[])Global.Attach(result, "\\" + tmpStr, typeof(string));
                }
            }
            return result;
        }
        /// <summary>
        /// Removes every occurrence of parentFolder followed by a backslash from FullName, then
        /// returns the first backslash-separated segment. For parent "C:" and "C:\Docs\Work\" that
        /// is "Docs". If the full name contains no such text, the first segment of the whole name
        /// is returned.
        /// </summary>
        private string GetShortName(string parentFolder, string FullName)
        {
            FullName = FullName.Replace(parentFolder + "\\", string.Empty);
            string str = FullName;
            string[] strShort;
            char[] tmpArray = { '\\' };
            strShort = str.Split(tmpArray);
            return strShort[0];
        }
    }
}
