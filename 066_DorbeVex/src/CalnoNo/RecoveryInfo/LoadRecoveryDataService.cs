/*
 * Brings the local recovery records for one account in line with a web service. It starts two
 * asynchronous calls, one for new recover rows and one for a deleted list. While they run, it
 * reads the rows already in tbl_Recover into lookup tables. It then inserts the new rows with
 * computed version numbers and removes local entries whose keys appear in the deleted list.
 * RecoveryMax loads the three progress values from tbl_RecoveryMax, passes them to the calls and
 * saves what the returned lists report. A running flag, the last error text, the current message
 * and an optional WaitBox are static, so they are shared between a worker thread and UI callers
 * behind separate lock objects.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Data.OleDb;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DorbeVex.Client.Library.UI.Controls;
using CalnoNo.TordeTro;
using CalnoNo.WSRecoverVB;
using VALSAFENTools;

namespace CalnoNo.RecoveryInfo
{
    public class LoadRecoveryDataService
    {
        /// <summary>
        /// The wait box now shown, or null. It is created or replaced only in RestoreMessage and
        /// released only in HiddeMessage, both under _messageSection.
        /// </summary>
        static private WaitBox _box = null;
        /// <summary>
        /// Guards _box and _currentMsg together, so a message update and a box swap cannot
        /// interleave.
        /// </summary>
        static object _messageSection = new object();
        /// <summary>
        /// Raised with a null sender from the finally block of GetRecoverData, on whatever thread
        /// ran it, which can be the worker thread from GetRecoverDatainThread.
        /// </summary>
        static public EventHandler Finish = null;

        /// <summary>
        /// Account handed from GetRecoverDatainThread to the thread entry StartGetRecoverData.
        /// </summary>
        private Account _account = null;

        #region Private Constructor

        /// <summary>
        /// Invoked while RuningSection is held, so Finish handlers run inside that lock.
        /// </summary>
        protected static void OnFinish()
        {
            if (Finish != null)
            {
                Finish(null, EventArgs.Empty);
            }
        }


        /// <summary>
        /// Leaves the instance with no account.
        /// </summary>
        private LoadRecoveryDataService()
        {
            _account = null;
        }

        /// <summary>
        /// Captures the account so the parameterless thread entry can pass it on.
        /// </summary>
        private LoadRecoveryDataService(Account account)
        {
            _account = account;
        }

        #endregion

        #region Static private methods

        /// <summary>
        /// Stores the text first, so a box created later by RestoreMessage opens with the latest
        /// message. It then updates the visible box if there is one.
        /// </summary>
        private static void SetText(string progressInfo)
        {
            lock (_messageSection)
            {
                _currentMsg = progressInfo;
                if (_box != null)
                {
                    _box.SetMessage(_currentMsg);
                }
            }
        }

        /// <summary>
        /// Restore the wait warning window after navigation to other form
        /// </summary>
        /// <param name="callerForm"></param>
        public static void RestoreMessage(Form callerForm)
        {
            // With no run in progress nothing is shown, so a box cannot reappear after a run has
            // finished.
            if (!IsRuning) return;

            lock (_messageSection)
            {
                if (_box != null)
                {
                    // Any old box is disposed before it is replaced, so only one box is held at a
                    // time.
                    _box.Dispose();
                }
                // The new box is tied to callerForm and opens with the stored message.
                _box = WaitBox.ShowBoxWithCancel(_currentMsg, callerForm, true);
            }
        }

        /// <summary>
        /// Closes and forgets the box. Calling it when no box is shown does nothing.
        /// </summary>
        public static void HiddeMessage()
        {
            lock (_messageSection)
            {
                if (_box == null)
                    return;
                _box.Dispose();
                _box = null;
            }
        }


        /*
         * a flag indicate that another thread is going to be started
         * set when mothod that load data is starting new thread
         * and reset by this thread when finished
         * 
         * when isRuning == true the method that start new thread 
         * updating main thread watch box message and return 
         * whithout starting new thread
         */

        static private bool _isRuning = false;
        /// <summary>
        /// Lock object taken when _isRuning is set or cleared, and around the Finish call. Outside
        /// code gets it through RuningSection.
        /// </summary>
        static object _runingSection = new object();
        /// <summary>
        /// Empty after a run that recorded no error. Failure paths set it to a readable message,
        /// and LastError reads it.
        /// </summary>
        static private string _lastError = string.Empty;
        // lock this object to change _lastError (it can changes in another thread)
        static object _objLastError = new object();

        /// <summary>
        /// Last text passed to SetText. It is kept so a recreated box can show it.
        /// </summary>
        static private string _currentMsg = string.Empty;

        /// <summary>
        /// Lets other code synchronize with the moments the flag changes and Finish is raised.
        /// </summary>
        public static object RuningSection
        {
            get { return LoadRecoveryDataService._runingSection; }
        }

        public static bool IsRuning
        {
            get { return LoadRecoveryDataService._isRuning; }
        }

        public static string LastError
        {
            get
            {
                string result;
                // The value is copied under the lock, because the worker thread may be writing it.
                lock (_objLastError)
                {
                    result = _lastError;
                }

                return result;
            }

        }
        #endregion Static private methods

        #region Public static methods

        /// <summary>
        /// Get recover data asynchronously in a new thread
        /// </summary>
        /// <returns>New starting thread or null if process already running</returns>
        public static Thread GetRecoverDatainThread(Account account)
        {
            // Returns null while a run is active, so callers must be ready for no thread.
            if (IsRuning)
            {
                return null;
            }

            // This instance only carries the account into the thread method.
            LoadRecoveryDataService loadService = new LoadRecoveryDataService(account);

            ThreadStart starter = new ThreadStart(loadService.StartGetRecoverData);
            Thread loadInformationThread = new Thread(starter);
            loadInformationThread.Name = "Update recovery data from server"; // name any
            // The thread calls GetRecoverData with no form, so it shows no box itself. A later
            // GetRecoverData call with a form brings the box up for this run.
            loadInformationThread.Start();

            return loadInformationThread;
        }

        /// <summary>
        /// Thread entry point. It runs the whole synchronization with no caller form.
        /// </summary>
        private void StartGetRecoverData()
        {
            GetRecoverData(null, this._account);
        }

        /// <summary>
        /// Retrieve the recovered data : message boxes are started
        /// </summary>
        /// <param name="callerForm"></param>
        /// <param name="account"></param>
        public static void GetRecoverData(Form callerForm, Account account)
        {
            // account must be non-null, because Login is read here before any check.
            SysLog.Trace("Start GetRecoverData for account " + account.Login);
            // The error is cleared on every call, including one that returns early below because a
            // run is already active.
            lock (_objLastError)
            {
                _lastError = string.Empty;
            }

            // A second call during a run only moves the wait box onto callerForm. It returns
            // before the try, so it neither clears the flag nor raises Finish.
            if (IsRuning)
            {
                //update warning box message 
                if (callerForm != null)
                    RestoreMessage(callerForm);
                return;
            }

            // Set before any work. Every later return passes through the finally that clears it.
            lock (RuningSection)
            {
                _isRuning = true;
            }

            // The message is set before RestoreMessage so the box opens with it.
            SetText(SR.SOSCL_GET_RECOVER_DATA_LOADING_DATA);
            if (callerForm != null)
                RestoreMessage(callerForm);

            //
            //  Lists format: tables  fullLocalFilePath = tSysName            '\'tClientFname '\'
            //         rows fullLocalVersionPath = tFolderPath '\' tClientFName '\' nVer '\'
            //

            Hashtable htableVlistpk = new Hashtable();

            // htableVlistpk maps each tVlistpk to the tDeltapk values stored for it and is used to
            // skip duplicates and pick deletions. This table maps "tSysName\tClientFname" to the
            // number of stored versions and is used to number new rows.
            Hashtable htableFullName_LastNum = new Hashtable();

            // Becomes true once the deleted-list call is seen finished, so its elapsed time is
            // logged once. After the final wait it decides whether that time still has to be
            // logged.
            bool deletedComplete = false;

            // The finally below hides the box, clears the running flag and raises Finish on every
            // exit, including the early returns inside.
            try
            {
                string webExMsg = string.Empty;

                SysLog.Trace(SysLog.Type.INF, "Getting recovery data from server...");

                // With no connection the run records the error and returns. The finally still
                // runs.
                if (!InternetConnection.CheckInternetConnection())
                {
                    webExMsg = SR.GLOB_NO_INTERNET;
                    SysLog.Trace(SysLog.Type.INF, "Disabled Internet Connection!!! :" + webExMsg);

                    lock (_objLastError)
                    {
                        _lastError = webExMsg;
                    }

                    return;
                }

                // Loads the stored ListMax, DeltaMax and IdDelete for the account, or the defaults
                // "0", "0" and 1 when none are stored.
                RecoveryMax recMax = new RecoveryMax();
                recMax.Load(account);

                try
                {
                    DateTime dtStart = DateTime.Now;

                    SysLog.Trace(SysLog.Type.INF, string.Format("Call GetRecoverData2 webSevice call: ListMax={0}; DeltaMax={1}; IdDelete={2}; Login={3}",
                        recMax.ListMax, recMax.DeltaMax, recMax.IdDelete, account.Login));

                    SysLog.Trace("Call GetRecoverData2 webSevice");
                    wsRecoverVB service = WS.GetRecoveryVB();
                    // Both calls start before the local database is read, so the server works
                    // while the lookup tables are filled. No callback is given, so completion is
                    // polled through IsCompleted.
                    IAsyncResult asyncGetRecoverData = service.Begingetrecoverdata2(recMax.ListMax, recMax.DeltaMax, account.Login, null, null);
                    SysLog.Trace("Call GetDeletedList2 webSevice");
                    IAsyncResult asyncGetDeleteList = service.BeginGetDeletedList2(recMax.IdDelete, account.Login, null, null);
                    // The box receives both pending results. A cancelled request later shows up in
                    // the End calls as a WebException with status RequestCanceled.
                    if (_box != null)
                        _box.SetAsyncResults(asyncGetRecoverData, asyncGetDeleteList);

                    SetText(SR.SOSCL_PROCESS_DATA);


                    // Cancel is disabled while the local tables are read, and enabled again only
                    // for the waiting loops.
                    if (_box != null)
                        _box.SetCancelButtonEnabled(false);
                    // Pumps window messages so the box can repaint during the database reads.
                    SafeApplicationDoEvents();

                    try
                    {
                        //get from db tVlisPk and tDeltaPk whit in it
                        SysLog.Trace("Get tVlistpk, tDeltapk from database.");
                        // Gets one row per distinct (tVlistpk, tDeltapk) pair for the user. This
                        // seeds the duplicate map with what is already stored.
                        string commandForFill1 = @"SELECT DISTINCT tVlistpk, tDeltapk
								FROM         tbl_Recover
								WHERE     (tUserName = ?)";

                        DataTable dt1 = DBManager.GetDataTableWithParameters(commandForFill1, account.Login);
                        if (dt1 != null)
                        {
                            foreach (DataRow row in dt1.Rows)
                            {
                                // The direct casts need non-null text columns. A DBNull would
                                // throw, be caught by the handler below and end the run with a
                                // fill error.
                                string vlistpk = ((string)row["tVlistpk"]);
                                string deltapk = ((string)row["tDeltapk"]);
                                // fill dictionaries
                                StringCollection scDeltapk;
                                if (htableVlistpk.ContainsKey(vlistpk))
                                {
                                    scDeltapk = (StringCollection)htableVlistpk[vlistpk];
                                }
                                else
                                {
                                    scDeltapk = new StringCollection();
                                    htableVlistpk.Add(vlistpk, scDeltapk);
                                }
                                scDeltapk.Add(deltapk);
                            }
                        }
                        //fill hashtable with the count of stored versions per file
                        string commandForFill = @"SELECT fullName, count(fullName) as countVer
								FROM
								(
									SELECT  tSysName & '\'& tClientFname as fullName
									FROM         tbl_Recover
									WHERE     (tUserName = ?)
								) as tbl_fullName
								group by fullName";

                        // The key is built with a backslash between system name and client name,
                        // exactly as the insert loop builds it later, so counts and new rows line
                        // up.
                        DataTable dt = DBManager.GetDataTableWithParameters(commandForFill, account.Login);
                        if (dt != null)
                        {
                            foreach (DataRow row in dt.Rows)
                            {
                                // GROUP BY makes each fullName unique, so Add does not meet
                                // duplicate keys.
                                htableFullName_LastNum.Add(row["fullName"], row["countVer"]);
                            }
                        }

                    }
                    catch (Exception fillErr)
                    {
                        SysLog.LogError(fillErr, "Error filling tbl_Vlistpk_count at GetRecoverData()");

                        lock (_objLastError)
                        {
                            _lastError = "Fill tbl_Vlistpk_count: " + fillErr.Message;
                        }

                        // Ends the run. The finally still resets the running flag and raises
                        // Finish.
                        return;
                    }

                    SetText(SR.SOSCL_GET_RECOVER_DATA_LOADING_DATA);

                    // Enable cancel button
                    if (_box != null)
                        _box.SetCancelButtonEnabled(true);
                    SafeApplicationDoEvents();
                    // Polls every 100 ms, pumping messages in between, until the recover call
                    // completes. If the deleted-list call finishes first, its elapsed time is
                    // logged once.
                    while (!asyncGetRecoverData.IsCompleted)
                    {
                        if (!deletedComplete && asyncGetDeleteList.IsCompleted)
                        {
                            deletedComplete = true;
                            DateTime dtm = DateTime.Now;
                            TimeSpan tsd = dtm - dtStart;
                            SysLog.Trace(SysLog.Type.INF, "Deletedata2 was finished. Diff = " + tsd.ToString());
                        }

                        SafeApplicationDoEvents();
                        Thread.Sleep(100);
                    }
                    SetText(SR.SOSCL_PROCESS_DATA);


                    // Disable cancel button
                    if (_box != null)
                        _box.SetCancelButtonEnabled(false);
                    SafeApplicationDoEvents();

                    string[] recoverList;
                    try
                    {
                        // A null list or a false success flag is turned into a generic exception.
                        // The general catch below records it, together with any message the
                        // service returned.
                        bool success = service.Endgetrecoverdata2(asyncGetRecoverData, out recoverList, out webExMsg);
                        if (recoverList == null || !success)
                            throw new Exception("Web Servise dont return data");
                    }
                    catch (System.Net.WebException webEx)
                    {
                        // A user cancel is only logged and leaves LastError empty, so callers
                        // cannot tell it apart from a run with no error.
                        if (webEx.Status != System.Net.WebExceptionStatus.RequestCanceled)
                        {
                            string errInfo = "Exception getting data using getrecovereddata2() web-service: " + webExMsg + "  " + webEx.Message;
                            SysLog.Trace(SysLog.Type.INF, errInfo);
                            SysLog.LogError(webEx, "Error getting data using Endgetrecoverdata2() web-service at GetRecoverData()");

                            lock (_objLastError)
                            {
                                _lastError = errInfo;
                            }
                        }
                        else
                        {
                            SysLog.LogError(webEx, "Endgetrecoverdata2() web-service at GetRecoverData() was cancelled by user");
                        }

                        return;
                    }
                    catch (Exception exGetRecoverData)
                    {
                        string errInfo = "Exception getting data using getrecovereddata2() web-service: " + webExMsg + "  " + exGetRecoverData.Message;
                        SysLog.LogError(exGetRecoverData, "Error getting data using Endgetrecoverdata2() web-service at GetRecoverData()");

                        lock (_objLastError)
                        {
                            _lastError = errInfo;
                        }

                        return;
                    }

                    DateTime dtMid = DateTime.Now;
                    TimeSpan tsdt = dtMid - dtStart;
                    SysLog.Trace(SysLog.Type.INF, "Getrecoverdata2 was finished.  " + recoverList.Length + "rows. Diff = " + tsdt.ToString());

                    // Logs at most the last ten entries. With 25 entries i runs from 15 to 24;
                    // with 4 entries it starts at 0.
                    for (int i = (recoverList.Length - 10 < 0 ? 0 : recoverList.Length - 10); i < recoverList.Length; i++)
                    {
                        SysLog.Trace(SysLog.Type.INF, string.Format("recoverList[{0}] = \"{1}\"",
                            i, recoverList[i]));
                    }

                    SetText(string.Format("Processing {0} recover rows.", recoverList.Length));

                    // An empty list skips the insert stage, but the deleted list is still
                    // processed.
                    if (recoverList.Length != 0)
                    {
                        //status of strings 
                        //0 string count
                        //1 clientPathAndName
                        //2 SysName
                        //3 dateClient
                        //4 sizekB
                        //5 Deltapk
                        //6 folderPath
                        //7 vlistpk
                        //8 sBackupType

                        if (!(recoverList.Length == 1 && recoverList[0] == "1"))
                        {
                            SysLog.Trace(SysLog.Type.INF, "Insert data into tbl_Recover");

                            /*** study the result list, fill collections,*/
                            OleDbConnection conn = DBManager.GetNewConnection();

                            // One parameterized command is reused for every row on a connection
                            // opened only for this loop.
                            OleDbCommand insertCommand = new OleDbCommand(
                                @"INSERT INTO tbl_Recover
                      (id_account, nVer, tClientFname, tDateClient, tDeltapk, tFolderPath, tSpace, tSysName, tUserName, tVlistpk)
						VALUES     (?,?,?,?,?,?,?,?,?,?)", conn);

                            // OleDb binds the ? markers by position, so these Add calls must
                            // follow the column order of the INSERT.
                            insertCommand.Parameters.Add("id_account", OleDbType.Integer);
                            insertCommand.Parameters.Add("nVer", OleDbType.Integer);
                            insertCommand.Parameters.Add("tClientFname", OleDbType.VarChar);
                            insertCommand.Parameters.Add("tDateClient", OleDbType.Date);
                            insertCommand.Parameters.Add("tDeltapk", OleDbType.VarChar);
                            insertCommand.Parameters.Add("tFolderPath", OleDbType.VarChar);
                            insertCommand.Parameters.Add("tSpace", OleDbType.Integer);
                            insertCommand.Parameters.Add("tSysName", OleDbType.VarChar);
                            insertCommand.Parameters.Add("tUserName", OleDbType.VarChar);
                            insertCommand.Parameters.Add("tVlistpk", OleDbType.VarChar);

                            // Account id and login are the same for every row, so they are set
                            // once outside the loop.
                            insertCommand.Parameters["id_account"].Value = (int)account.id;
                            insertCommand.Parameters["tUserName"].Value = account.Login;

                            // Both objects are disposed when the loop ends, even if an exception
                            // leaves it.
                            using (conn)
                            using (insertCommand)
                            {
                            conn.Open();

                            // 1-based index of the current entry, used in log lines.
                            int nr = 0;
                            // These keep fields 6 and 7 of the last entry whose date and size
                            // parsed. This holds even if that entry was then skipped as a
                            // duplicate or failed to insert.
                            String lastListMax = null;
                            String lastDeltaMax = null;

                            foreach (string strRowData in recoverList)
                            {
                                nr++;

                                // Stays true through parsing and duplicate checks. It tells the
                                // catch whether to log a parsing error or an SQL error.
                                bool isFail = true;
                                if (!deletedComplete && asyncGetDeleteList.IsCompleted)
                                {
                                    deletedComplete = true;
                                    DateTime dtm = DateTime.Now;
                                    TimeSpan tsd = dtm - dtStart;
                                    SysLog.Trace(SysLog.Type.INF, "Deletedata2 was finished. Diff = " + tsd.ToString());
                                }
                                try
                                {
                                    // An entry must split on '?' into exactly 9 fields. Any other
                                    // count is logged and skipped, though it still advances nr.
                                    string[] recoverListEl = strRowData.Split('?');
                                    if (recoverListEl.Length != 9)
                                    {
                                        SysLog.Trace(SysLog.Type.INF, string.Format("Bad count data in recoveryList[{0}]={1}", nr, strRowData));
                                        continue;
                                    }

                                    // append the data to data table

                                    string tVlistpk = recoverListEl[0].Trim();
                                    String tDeltapk = recoverListEl[1];
                                    String tClientPathAndName = recoverListEl[2];

                                    // The folder path keeps the trailing backslash:
                                    // "C:\docs\a.txt" gives "C:\docs\". With no backslash the
                                    // whole name is used.
                                    int i1 = tClientPathAndName.LastIndexOf('\\');

                                    string tFolderPath;
                                    if (i1 == -1)
                                        tFolderPath = tClientPathAndName;
                                    else
                                        tFolderPath = tClientPathAndName.Substring(0, i1 + 1);

                                    // Parsed with the current culture, so the date format from the
                                    // server must match it.
                                    DateTime tDateClient = Convert.ToDateTime(Convert.ToDateTime(recoverListEl[3]));
                                    // Drops the last three characters before parsing, so "1500000"
                                    // becomes 1500. A field shorter than three characters throws
                                    // and is logged as a parsing error.
                                    long tSpace = long.Parse(recoverListEl[4].Substring(0, recoverListEl[4].Length - 3));

                                    string tSysName;
                                    // An empty system name is stored as "UNDEFINED", and the
                                    // version key is built with that value.
                                    if (recoverListEl[5].Length > 0)
                                        tSysName = recoverListEl[5];
                                    else
                                        tSysName = "UNDEFINED"; // some older versions don't send this

                                    lastListMax = recoverListEl[6];
                                    lastDeltaMax = recoverListEl[7];

                                    // resolve number of version 
                                    // it is assumed that versions are returned in asc ordering

                                    string key = tSysName + "\\" + tClientPathAndName;
                                    // tSysName can't be contain character '\'

                                    object objCount = htableFullName_LastNum[key];

                                    // The next version follows the stored count. With two stored
                                    // versions of a file the new row gets 3, and the map is set to
                                    // 3 so the next row for that file gets 4.
                                    int nVer;
                                    if (objCount != null)
                                        nVer = (int)objCount + 1;
                                    else
                                        nVer = 1;

                                    // The count is updated before the duplicate check, so it moves
                                    // even for entries skipped below.
                                    htableFullName_LastNum[key] = nVer;

                                    // Note - always allocate collections first when
                                    //		modifying member of a dictionary
								
                                    if (htableVlistpk.ContainsKey(tVlistpk))
                                    {
                                        // A (tVlistpk, tDeltapk) pair already stored, or seen
                                        // earlier in this list, is not inserted again.
                                        StringCollection scClientNames = (StringCollection)htableVlistpk[tVlistpk];
                                        if (scClientNames.Contains(tDeltapk))
                                            continue; // this record already exist
                                        else
                                            scClientNames.Add(tDeltapk);
                                    }
                                    else
                                    {
                                        // create new dictionary item
                                        StringCollection scClientNames = new StringCollection();
                                        // New keys added here also count as local keys when the
                                        // deleted list is matched later.
                                        htableVlistpk.Add(tVlistpk, scClientNames);
                                        // object stored in dictionary must be allocated first
                                        scClientNames.Add(tDeltapk);
                                    }
                                    // Any exception from here on comes from the insert and is
                                    // logged as an SQL error.
                                    isFail = false;

                                    // Only the per-row parameters are reassigned; the account
                                    // values set before the loop stay in place.
                                    insertCommand.Parameters["nVer"].Value = nVer;
                                    insertCommand.Parameters["tClientFname"].Value = tClientPathAndName;
                                    insertCommand.Parameters["tDateClient"].Value = tDateClient;
                                    insertCommand.Parameters["tFolderPath"].Value = tFolderPath;
                                    insertCommand.Parameters["tDeltapk"].Value = tDeltapk;
                                    insertCommand.Parameters["tSysName"].Value = tSysName;
                                    insertCommand.Parameters["tVlistpk"].Value = tVlistpk;
                                    insertCommand.Parameters["tSpace"].Value = tSpace;

                                    insertCommand.ExecuteNonQuery();
                                }
                                catch (Exception exBadString)
                                {
                                    // A failed entry is logged and the loop goes on with the next
                                    // one. LastError is not set.
                                    if (isFail)
                                    {
                                        SysLog.Trace(SysLog.Type.INF, string.Format("Parsing error \"{0}\" in recoveryList[{1}]:{2}", exBadString.Message, nr, strRowData));
                                    }
                                    else
                                    {
                                        SysLog.Trace(SysLog.Type.INF, string.Format("SQL error \"{0}\" in recoveryList[{1}]:{2}", exBadString.Message, nr, strRowData));
                                    }
                                    SysLog.LogError(exBadString, "Error saving recovery data at GetRecoverData()");
                                    SysLog.Trace(SysLog.Type.INF, "Error saving recovery data: " + exBadString.Message);
                                    SysLog.Trace(SysLog.Type.INF, "Error saving recovery data: " + exBadString.Message);
                                }

                            }

                            // The values are saved only when at least one entry parsed that far.
                            // Save also writes the IdDelete value loaded earlier.
                            if (lastDeltaMax != null && lastListMax != null)
                            {
                                recMax.DeltaMax = lastDeltaMax;
                                recMax.ListMax = lastListMax;
                                recMax.Save();

                            }
                            }
                        }
                    }

                    // Delete deleted data

                    SetText(SR.SOSCL_GET_DELETED_DATA);

                    // Enable cancel button
                    if (_box != null)
                        _box.SetCancelButtonEnabled(true);
                    // Cancel is enabled again while the run waits for the deleted-list call.
                    SafeApplicationDoEvents();
                    // Same 100 ms polling as the first wait, this time for the deleted-list call.
                    while (!asyncGetDeleteList.IsCompleted)
                    {
                        SafeApplicationDoEvents();
                        Thread.Sleep(100);
                    }
                    // If completion was not seen during the first wait or the insert loop, the
                    // elapsed time is logged here instead.
                    if (!deletedComplete)
                    {
                        DateTime dtBEnd = DateTime.Now;
                        TimeSpan tsBEnd = dtBEnd - dtStart;
                        SysLog.Trace(SysLog.Type.INF, "after EndGetDeletedList2. Diff = " + tsBEnd.ToString());
                    }

                    SetText(SR.SOSCL_PROCESS_DATA);

                    // Disable cancel button
                    if (_box != null)
                        _box.SetCancelButtonEnabled(false);
                    SafeApplicationDoEvents();

                    string[] deletedList;
                    string deltaMax;
                    try
                    {
                        // Returns the list, a service message and a success flag. The list's
                        // length is read and logged right after the call.
                        bool success = service.EndGetDeletedList2(asyncGetDeleteList, out deletedList, out webExMsg, out deltaMax);
                        SysLog.Trace(SysLog.Type.INF, string.Format("EndGetDeletedList2 return {0} rows.", deletedList.Length));

                        for (int i = (deletedList.Length - 10 < 0 ? 0 : deletedList.Length - 10); i < deletedList.Length; i++)
                        {
                            SysLog.Trace(SysLog.Type.INF, string.Format("deletedList[{0}] = \"{1}\"",
                                i, deletedList[i]));
                        }

                        // Same null and success check as for the recover list.
                        if (deletedList == null || !success)
                            throw new Exception("Web Servise  dont return data");
                    }
                    catch (System.Net.WebException webEx)
                    {
                        // As with the recover call, a user cancel leaves LastError empty and ends
                        // the run.
                        if (webEx.Status == System.Net.WebExceptionStatus.RequestCanceled)
                        {
                            SysLog.LogError(webEx, "Error getting deleted data at GetRecoverData() - cancelled by user");
                            SysLog.Trace(SysLog.Type.INF, "getting deleted data cancelled by user");
                        }
                        else
                        {
                            string errInfo = "Error getting deleted data: " + webExMsg + webEx.Message;
                            SysLog.LogError(webEx, "Error getting deleted data at GetRecoverData()");
                            SysLog.Trace(SysLog.Type.INF, errInfo);

                            lock (_objLastError)
                            {
                                _lastError = errInfo;
                            }
                        }
                        return;
                    }
                    catch (Exception exGetDeleted)
                    {
                        string errInfo = "Error getting deleted data: " + webExMsg + exGetDeleted.Message;
                        SysLog.LogError(exGetDeleted, "Error getting deleted data at GetRecoverData()");
                        SysLog.Trace(SysLog.Type.INF, errInfo);

                        lock (_objLastError)
                        {
                            _lastError = errInfo;
                        }

                        return;

                    }


                    SysLog.Trace(SysLog.Type.INF, "after EndGetDeletedList2.  " + deletedList.Length + "rows.");
                    // The last element is not a key but the next delete id, hence Length - 1.
                    SetText(string.Format("Processing {0} deleted rows.", deletedList.Length - 1));

                    StringCollection scDelete = new StringCollection();

                    // Only keys held in the local map are kept. For ["a","b","57"] with only "a"
                    // stored, scDelete holds "a" and "57" becomes the new IdDelete.
                    for (int i = 0; i < deletedList.Length - 1; i++)
                    {
                        if (htableVlistpk.ContainsKey(deletedList[i]))
                        {
                            scDelete.Add(deletedList[i]);
                        }
                    }


                    SetText(string.Format("Processing {0} deleted rows.", scDelete.Count));

                    /***delete the info for the n deleted from recover table**/
                    StringBuilder deletedVList = new StringBuilder();
                    // Joins the keys with commas, for example "a,c", with no separator before the
                    // first key.
                    foreach (string listDel in scDelete)
                    {
                        if (deletedVList.Length > 0)
                        {
                            deletedVList.Append(',');
                        }
                        deletedVList.Append(listDel);
                    }

                    if (deletedVList.Length > 0)
                    {
                        // Called only when at least one local key matched.
                        Recover.Delete(deletedVList.ToString());
                    }

                    if (deletedList.Length > 0)
                    {
                        try
                        {
                            // Trimmed before comparing, so " 0 " also counts as zero.
                            string strRecordIdDel = deletedList[deletedList.Length - 1].Trim();
                            // avoid saving 0 to the ConfigRecord directory othwerwise this will result in 
                            // a negativ number and causing problems to the server side
                            if (strRecordIdDel != "0")
                            {
                                // change number of last deleted record and save id
                                recMax.IdDelete = Convert.ToInt32(strRecordIdDel);
                                // Saves ListMax and DeltaMax as they now stand, together with the
                                // new IdDelete.
                                recMax.Save();
                            }
                        }
                        catch (Exception exLastDeleteNumCfg)
                        {
                            // A bad id is only logged. LastError stays as it was, and the stored
                            // IdDelete keeps its old value.
                            SysLog.LogError(exLastDeleteNumCfg, "Error saving or converting at GetRecoverData()");
                            SysLog.Trace(SysLog.Type.INF, exLastDeleteNumCfg.Message + ". Bad recMax.Id in DeletedList:" + deletedList[deletedList.Length - 1]);
                        }
                    }
                }
                catch (Exception exGetRec)
                {
                    // Unexpected failures in the processing steps are logged here but not copied
                    // into LastError.
                    SysLog.LogError(exGetRec, "Error at GetRecoverData()");
                }
            }
            finally
            {
                // Logs whatever error was recorded, or an empty value for a run that recorded
                // none.
                SysLog.Trace("finally GetRecoverData with error:{0}.", LastError);
                // Clears the stored message so a later box does not show stale text.
                SetText(string.Empty);

                HiddeMessage();
                // The flag is cleared and Finish raised in one locked step, so code that takes
                // RuningSection sees both together.
                lock (RuningSection)
                {
                    _isRuning = false;
                    OnFinish();
                }
            }
        }

        /// Call DoEvents withot raising exception by invalid handle
        /// may occur when new subprocess is runing and conflict 
        /// between handles may occur
        private static void SafeApplicationDoEvents()
        {
            // Exceptions from DoEvents are logged and swallowed, so the polling loops keep
            // running.
            try
            {
                Application.DoEvents();
            }
            catch (Exception ex)
            {
                SysLog.LogError(ex, "Application.DoEvents()");
            }
        }
        #endregion
    }

    /// <summary>
    /// Holds the three per-account progress values for tbl_RecoveryMax. Load must run before Save,
    /// because Save needs the account Load stores.
    /// </summary>
    class RecoveryMax
    {

        int _idDelete;
        string _listMax;
        string _deltaMax;

        private Account _account = null;

        internal RecoveryMax()
        {
        }

        public int IdDelete
        {
            get { return _idDelete; }
            set { _idDelete = value; }
        }

        public string ListMax
        {
            get { return _listMax; }
            set { _listMax = value; }
        }

        public string DeltaMax
        {
            get { return _deltaMax; }
            set { _deltaMax = value; }
        }

        /// <summary>
        /// Finds the row by login and reads only the first one. With no row it sets defaults in
        /// memory that reach the database only through Save.
        /// </summary>
        internal void Load(Account acc)
        {
            SysLog.Trace("Load recoverMax for account " + acc.Login);

            _account = acc;

            string strSql = "select tListMax, tDeltaMax, nId from tbl_RecoveryMax where tUsername = ?";
            DataTable dt = DBManager.GetDataTableWithParameters(strSql, _account.Login);

            if (dt.Rows.Count > 0)
            {
                _listMax = (string)dt.Rows[0]["tListMax"];
                _deltaMax = (string)dt.Rows[0]["tDeltaMax"];
                // The direct cast needs nId to come back as an integer.
                _idDelete = (int)dt.Rows[0]["nId"];
            }
            else
            {
                _listMax = "0";
                _deltaMax = "0";
                _idDelete = 1;
            }
        }
        /// <summary>
        /// Updates the row that matches the account id, or inserts one when none exists. Load, by
        /// contrast, looks the row up by login.
        /// </summary>
        internal void Save()
        {
            // Thrown when Load was never called on this instance.
            if (_account == null)
                throw new Exception("RecoveryMax not load");

            string strSql = "select tListMax, tDeltaMax, nId from tbl_RecoveryMax where id_account = ?";
            DataTable dt = DBManager.GetDataTableWithParameters(strSql, _account.id);

            if (dt.Rows.Count != 0)
            {
                string cmdText = @"UPDATE tbl_RecoveryMax
						SET tListMax =?, tDeltaMax =?, nId =?
						where id_account = ?";
                DBManager.ExecuteNonQuery(cmdText, _listMax, _deltaMax, _idDelete, _account.id);
            }
            else
            {
                string cmdText = @"INSERT INTO tbl_RecoveryMax
                      (tUsername, tListMax, tDeltaMax, nId, id_account)
						VALUES     (?,?,?,?,?)";
                DBManager.ExecuteNonQuery(cmdText, _account.Login, _listMax, _deltaMax, _idDelete, _account.id);
            }
        }
    }
}
