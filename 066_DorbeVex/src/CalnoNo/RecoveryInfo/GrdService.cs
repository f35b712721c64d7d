/*
 * Refreshes the local recovery table tbl_Recover for one account on a background thread. Get hands
 * out one cached instance per login, and Start runs Refresh on a new thread. Refresh first starts
 * an asynchronous request for the deleted-file list, then loads the local (tVlistpk, tDeltapk)
 * pairs into a lookup. It then pages recovery records from the backup data service, and each page
 * goes through SaveRecoveryData, which skips pairs already in the lookup and inserts the rest.
 * Last it collects the deleted list, removes matching rows and saves the new RecoveryMax values.
 * Stop sets a flag that TryStop checks between steps to abort the web calls, and OnFinish records
 * the outcome and raises Finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.OleDb;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Services.Protocols;
using DorbeVex.Common;
using DorbeVex.Common.Logging;
using DorbeVex.Web.BackupDataService;
using DorbeVex.Web.RecoverVB;
using CalnoNo.TordeTro;
using BackupDataService = DorbeVex.Web.BackupDataService.BackupDataService;

namespace CalnoNo.RecoveryInfo
{
    public class GrdService
    {
        /// <summary>
        /// Maps login to its GrdService, so every Get for the same login shares one instance and
        /// its thread state.
        /// </summary>
        static readonly Hashtable grdServices = new Hashtable();

        #region Events

        public event Action<RefreshDataResult> Finish;
        public event Action<int> Progress;

        #endregion

        #region Fields

        private readonly Account account;
        private readonly ILog log;
        /// <summary>
        /// Set by Stop and read by TryStop on the worker thread; it is cleared again only when
        /// Start launches a new thread.
        /// </summary>
        private bool stop;
        private Thread thread;
        /// <summary>
        /// Returned by WaitFinish, even when no thread was ever started, so it reads Success until
        /// some run finishes differently.
        /// </summary>
        private RefreshDataResult result = RefreshDataResult.Success;
        private wsRecoverVB recoveryService;
        /// <summary>
        /// Stays true until one Refresh reaches its success path.
        /// </summary>
        private bool refreshRequired = true;
        private BackupDataService backupDataService;

        private Action<Account> callback;
        private Action<int> progressCallback;

        #endregion

        #region Constructor

        private GrdService(Account account)
        {
            Guard.AgainstNull(account, "account");
            this.account = account;
            log = SysLog.Log;
            // This is a process-wide setting, applied again each time an instance is built. It
            // lets the two web requests that Refresh keeps open at once run side by side.
            System.Net.ServicePointManager.DefaultConnectionLimit = 100;
        }
        

        /// <summary>
        /// The cache is keyed by Login only, so a later call with a different Account object but
        /// the same login gets the instance built for the first one.
        /// </summary>
        public static GrdService Get(Account account)
        {
            if (grdServices.ContainsKey(account.Login))
            {
                return (GrdService)  grdServices[account.Login];
            }
            GrdService grdService = new GrdService(account);
            grdServices[account.Login] = grdService;
            return grdService;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Also false once OnFinish has cleared thread, even if the worker is still returning from
        /// Refresh.
        /// </summary>
        public bool IsRuning { get { return thread != null && thread.IsAlive; } }

        public bool RefreshRequired
        {
            get { return refreshRequired; }
        }

        #endregion

        #region Public methods

        public void Start()
        {
            Start(null, null);
        }

        public void Start(Action<Account> callback, Action<int> progressCallback)
        {
            log.Info("Starting to get recovery data (GRD) for [{0}]...", account.Login);
            // When busy, Finish is raised directly instead of through OnFinish, so the running
            // job's result and thread are left as they are.
            if (IsRuning)
            {
                log.Info("GRD is already running. Terminating.");
                if (Finish != null) Finish(RefreshDataResult.Busy);
                return;
            }
            this.callback = callback;
            this.progressCallback = progressCallback;
            if (!InternetConnection.CheckInternetConnection())
            {
                log.Warn("Internet connection is not available");
                log.Error("Terminating GRD due to connection problems...");
                // Fails before any thread exists. OnFinish stores Error, so a later WaitFinish
                // returns it at once.
                OnFinish(RefreshDataResult.Error);
                return;
            }
            stop = false;
            thread = new Thread(Refresh) { Name = String.Format("GRD for [{0}]", account.Login) };
            thread.Start();
            log.Info("GRD for [{0}] started successfully", account.Login);
        }

        /// <summary>
        /// Returns false only if no run is active. Otherwise it blocks until the worker ends,
        /// pumping Windows Forms messages so a UI-thread caller stays responsive.
        /// </summary>
        public bool Stop()
        {
            if (thread == null) return false;
            stop = true;
            while (IsRuning)
            {
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(100);
            }
            return true;
        }

        /// <summary>
        /// Polls the same way as Stop, but without requesting a stop. It then returns whatever
        /// OnFinish last stored.
        /// </summary>
        public RefreshDataResult WaitFinish()
        {
            if (thread == null) return result;
            while (IsRuning)
            {
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(100);
            }
            return result;
        } 
        #endregion

        #region Task, are runing asynchronously

        void Refresh()
        {
            log.Info("Runing GRD for [{0}]...", account.Login);

            // Keys are tVlistpk values and each value is a StringCollection of its tDeltapk
            // values. This lookup is used both to skip duplicate inserts and to find which rows
            // the deleted list affects.
            Hashtable tblVlistpkDeltaPk = new Hashtable();
            RecoveryMax recMax = new RecoveryMax();
            recMax.Load(account);
            try
            {
                recoveryService = WS.Initialize<wsRecoverVB>();

                log.Info("Loading list of the deleted files from the web.");
                if (log.IsDebugEnabled)
                {
                    log.Debug("Calling GetDeletedList2(ListMax=[{0}]; DeltaMax=[{1}]; DeleteMax=[{2}]; Login=[{3}])",
                              recMax.ListMax, recMax.DeltaMax, recMax.DeleteMax, account.Login);
                }
                // The deleted-list request runs alongside the local load and all the paging, and
                // its result is collected only near the end.
                IAsyncResult asyncResult = recoveryService.BeginGetDeletedList2(recMax.DeleteMax, account.Login, null, null);

                try
                {
                    log.Info("Loading existing GRD records from the local database.");
                    var list = DBManager.ExecuteQuery("SELECT DISTINCT tVlistpk, tDeltapk FROM tbl_Recover WHERE tUserName = ?", account.Login);
                    foreach (DatabaseRow row in list)
                    {
                        string tVlistpk = (string)row["tVlistpk"];
                        string tDeltapk = (string)row["tDeltapk"];
                        StringCollection strList;
                        if (tblVlistpkDeltaPk.ContainsKey(tVlistpk))
                        {
                            strList = (StringCollection)tblVlistpkDeltaPk[tVlistpk];
                        }
                        else
                        {
                            strList = new StringCollection();
                            tblVlistpkDeltaPk.Add(tVlistpk, strList);
                        }
                        strList.Add(tDeltapk);
                    }
                    log.Info("Successfully");
                }
                catch (Exception exc)
                {
                    log.Error(exc);
                    OnFinish(RefreshDataResult.Error);
                    return;
                }

                // Takes the first number-like token out of the stored strings, for example
                // "ab42cd" gives "42".
                Regex regex = new Regex(@"[+-]?((\d+(\.\d*)?)|\.\d+)([eE][+-]?[0-9]+)?");
                // Requested page size. EndGetRecoveryData overwrites it with the service's value,
                // which the loop condition then compares against.
                Int32 atchcount = int.Parse(global::DorbeVex.Common.Settings.Application.FileCountSize);
                int tryCount = System.Convert.ToInt32(regex.Match(recMax.ListMax).Value);
                ArrayList goodRecoveryList = new ArrayList();
                Int32 deltaMax = System.Convert.ToInt32(regex.Match(recMax.DeltaMax).Value);
                // Progress starts from the existing local row count, so reported totals include
                // records already downloaded earlier.
                Int32 refreshCount = DBManager.GetRowCount("tbl_recover", account.Login);
                if (refreshCount > 0)
                {
                    OnProgress(refreshCount);
                }
                log.Debug("Found [{0}] existing GRD records in the database", refreshCount);

                backupDataService = WS.Initialize<BackupDataService>();
                Int32 retCount;
                try
                {
                    log.Info("Loading existing GRD records from the web.");
                    do
                    {
                        if (log.IsDebugEnabled)
                        {
                            log.Debug("Call GetRecoveryData(fileId=[{0}], deltaMax=[{1}], userName=[{2}], fileCountSize=[{3}])",
                                      tryCount, deltaMax, account.Login, atchcount);    
                        }
                        IAsyncResult result = backupDataService.BeginGetRecoveryData(tryCount, deltaMax, account.Login, atchcount, null, null);
                        // On stop, both TryStop calls run because the first one returns true, so
                        // both web requests are aborted.
                        while (!result.IsCompleted)
                        {
                            if (TryStop(recoveryService) && TryStop(backupDataService))
                            {
                                OnFinish(RefreshDataResult.Cancelled);
                                if (callback != null) callback(account);
                                return;
                            }
                            Thread.Sleep(100);
                        }
                        String[] temporarr;
                        String lastReqKey;
                        backupDataService.EndGetRecoveryData(result, out atchcount, out temporarr, out lastReqKey);

                        // A non-empty key is only logged. The page is still processed and paging
                        // continues.
                        if (!String.IsNullOrEmpty(lastReqKey))
                        {
                            log.Error(lastReqKey);
                        }
                        retCount = temporarr == null ? 0 : temporarr.Length;
                        log.Debug("Received [{0}] GRD records", retCount);

                        if (retCount > 0)
                        {
                            // The next request continues from the first record of this page. Its
                            // third-last and second-last '?' fields, for a 9-field record data[6]
                            // and data[7], become the new tryCount and deltaMax.
                            String[] sArr = temporarr[0].Split('?');
                            Regex reg = new Regex(@"\d{1,}");
                            tryCount = int.Parse(reg.Match(sArr[sArr.Length - 3]).Value);
                            deltaMax = int.Parse(reg.Match(sArr[sArr.Length - 2]).Value);
                            goodRecoveryList.AddRange(temporarr);
                        }
                        refreshCount += retCount;
                        log.Debug("Total received [{0}] GRD records of [{1}]", refreshCount, atchcount);
                        OnProgress(refreshCount);
                        // Each page is saved right away and then cleared, so goodRecoveryList
                        // never holds more than one page.
                        if (SaveRecoveryData(recMax, tblVlistpkDeltaPk, goodRecoveryList) == RefreshDataResult.Cancelled)
                        {
                            OnFinish(RefreshDataResult.Cancelled);
                            return;
                        }
                        goodRecoveryList.Clear();
                    }
                    while (retCount == atchcount);
                    log.Info("Successfully");
                }
                catch (Exception exc)
                {
                    log.Error(exc);
                    OnFinish(RefreshDataResult.Error);
                    return;
                }
                string[] deletedFiles;
                string time, lastRequestKey;
                try
                {
                    // This wait is still cancellable through TryStop, which aborts the pending
                    // deleted-list call.
                    while (!asyncResult.IsCompleted)
                    {
                        if (TryStop(recoveryService))
                        {
                            OnFinish(RefreshDataResult.Cancelled);
                            if (callback != null) callback(account);
                            return;
                        }
                        Thread.Sleep(200);
                    }
                    log.Debug("Deleted data received successfully.");
                    bool answer = recoveryService.EndGetDeletedList2(asyncResult, out deletedFiles, out time,
                                                                     out lastRequestKey);
                    // When the call reports failure, the time output is logged as the error
                    // detail.
                    if (!answer)
                    {
                        log.Error("Error getting deleted data. [{0}] ", time);
                        OnFinish(RefreshDataResult.Error);
                        return;
                    }
                }
                catch (Exception exc)
                {
                    log.Error(exc, "Error getting deleted data.");
                    OnFinish(RefreshDataResult.Error);
                    return;
                }

                log.Debug("Received list of deleted files with length = [{0}]", deletedFiles.Length);

                #region Deletion of files from the recovery list

                StringCollection sc = new StringCollection();
                // The last entry is not a file id; it carries the new DeleteMax value that is read
                // further down.
                for (int i = 0; i < deletedFiles.Length - 1; i++)
                {
                    if (tblVlistpkDeltaPk.ContainsKey(deletedFiles[i]))
                    {
                        sc.Add(deletedFiles[i]);
                    }
                    if (TryStop(recoveryService))
                    {
                        OnFinish(RefreshDataResult.Cancelled);
                        if (callback != null) callback(account);
                        return;
                    }
                }
                log.Debug("Deleting [{0}] records from the local database.", sc.Count);
                if (sc.Count > 0)
                {
                    List<string> strarr = new List<string>();
                    List<object> values = new List<object>();
                    String query = @"DELETE FROM tbl_Recover WHERE tVlistpk IN ({0})";
                    // Deletes run in batches of 50 placeholders. For example, 120 ids give
                    // statements of 50, 50, and then 20 from the leftover block.
                    for (int i = 0; i < sc.Count; i++)
                    {
                        strarr.Add("?");
                        values.Add(sc[i]);
                        if (strarr.Count == 50)
                        {
                            DBManager.ExecuteNonQuery(String.Format(query, String.Join(",", strarr.ToArray())), values.ToArray());
                            strarr = new List<string>();
                            values = new List<object>();
                        }
                    }
                    if (strarr.Count > 0)
                    {
                        DBManager.ExecuteNonQuery(String.Format(query, String.Join(",", strarr.ToArray())), values.ToArray());
                    }
                }
                if (deletedFiles.Length > 0)
                {
                    String strReq = String.Empty;
                    try
                    {
                        strReq = deletedFiles[deletedFiles.Length - 1].Trim();
                        // A value of "0" leaves DeleteMax unchanged. Any other value that fails to
                        // parse ends the run with Error before anything is saved.
                        if (strReq != "0")
                            recMax.DeleteMax = Convert.ToInt64(strReq);
                    }
                    catch (Exception exc)
                    {
                        log.Error(exc, "recMax.DeleteMax = Convert.ToInt64('{0}');", strReq);
                        OnFinish(RefreshDataResult.Error);
                        return;
                    }
                }
                #endregion
                // This is reached only when paging, saving and deleting all completed without
                // cancellation or error.
                recMax.SetLastRecoveryDate(DateTime.Now);
                recMax.Save();
            }
            catch (Exception exc)
            {
                log.Error(exc);
                OnFinish(RefreshDataResult.Error);
                return;
            }
            refreshRequired = false;
            // The callback runs once and is then cleared, so a later Start without callbacks
            // cannot call the old one.
            progressCallback = null;
            if (callback != null)
            {
                callback(account);
                callback = null;
            }
            OnFinish(RefreshDataResult.Success);
        }

        /// <summary>
        /// The event subscribers and the per-run progress callback both receive the same cumulative
        /// count.
        /// </summary>
        private void OnProgress(int numberOfFilesRefreshed)
        {
            if (Progress != null)
            {
                Progress(numberOfFilesRefreshed);
            }
            if (progressCallback != null)
            {
                progressCallback(numberOfFilesRefreshed);
            }
        }

        /// <summary>
        /// Finish runs before result and thread are updated, so a handler that reads IsRuning still
        /// sees the run as active.
        /// </summary>
        private void OnFinish(RefreshDataResult result)
        {
            if (Finish!=null)
            {
                Finish(result);    
            }
            this.result = result;
            thread = null;
        }

        /// <Descriptions>
        /// Save recovery date into the local database
        /// </Descriptions>
        /// 
        /// <param name="recMax">
        /// recMax has DeltaMax and ListMax
        /// </param>
        ///
        /// <param name="tblVlistpkDeltaPk">
        /// tblVlistpkDeltaPk - list of saved VListpk and Deltapk
        /// </param>
        /// 
        /// <param name="recList">
        /// recList - list of saved recovery date
        /// </param>
        /// 
        /// <returns>
        /// return RefreshDataResult.Success after success saving; RefreshDataResult.Cancelled - if service was stopped/
        /// </returns>
        RefreshDataResult SaveRecoveryData(RecoveryMax recMax, Hashtable tblVlistpkDeltaPk, ArrayList recList)
		{
            log.Info("Saving GRD records to database.");
            // The records are copied into an array first so the empty and single-"1" checks can
            // look at length and contents directly.
            string[] recoveryList = new string[recList.Count];
            int i = 0;
            foreach (object item in recList)
            {
                recoveryList[i] = (string)item;
                i++;
            }

            if (recoveryList.Length == 0)
            {
                return RefreshDataResult.Success;
            }
            // A page made of just the value "1" is treated as having no records.
            if (recoveryList.Length == 1 && recoveryList[0] == "1")
            {
                return RefreshDataResult.Success;
            }
            log.Debug("Insert data into tbl_Recover");
			
            string deltaMax = null, listMax = null;
            // One connection and one command serve the whole page. id_account and tUserName are
            // set once, and the other parameters are overwritten for each line.
            using (var connection = DBManager.GetNewConnection())
            using (OleDbCommand cmd = new OleDbCommand(@"INSERT INTO " +
                                                       @"tbl_Recover (id_account, tClientFname, tDateClient, tDeltapk, tFolderPath, tSpace, tSysName, tUserName, tVlistpk) " +
                                                       @"VALUES (?,?,?,?,?,?,?,?,?)", connection))
            {
                cmd.Parameters.Add("id_account", OleDbType.Integer);
                cmd.Parameters.Add("tClientFname", OleDbType.VarChar);
                cmd.Parameters.Add("tDateClient", OleDbType.Date);
                cmd.Parameters.Add("tDeltapk", OleDbType.VarChar);
                cmd.Parameters.Add("tFolderPath", OleDbType.VarChar);
                cmd.Parameters.Add("tSpace", OleDbType.Integer);
                cmd.Parameters.Add("tSysName", OleDbType.VarChar);
                cmd.Parameters.Add("tUserName", OleDbType.VarChar);
                cmd.Parameters.Add("tVlistpk", OleDbType.VarChar);
                cmd.Parameters["id_account"].Value = (Int32)account.id;
                cmd.Parameters["tUserName"].Value = account.Login;

                connection.Open();
				
                Int32 recNum = 0;
                foreach (string line in recoveryList)
                {
                    recNum++;

                    try
                    {
                        string[] data = line.Split(new Char[] { '?' });

                        // Records are '?'-separated with exactly 9 fields; any other count is
                        // logged and skipped.
                        if (data.Length != 9)
                        {
                            log.Warn("Bad count data in recoveryList[{0}]=[{1}]", recNum, line);
                            continue;
                        }

                        string vListPk = data[0].Trim();
                        string deltaPk = data[1];
                        // For example, "\docs\a.txt" becomes "docs\a.txt". The last backslash is
                        // at index 4, so the folder is "docs\". A name with no backslash is used
                        // as its own folder.
                        string clientFileName = data[2].TrimStart('\\');
                        Int32 lastIndexOfSlash = clientFileName.LastIndexOf('\\');
                        String folderPath = lastIndexOfSlash == -1
                                                ? clientFileName
                                                : clientFileName.Substring(0, lastIndexOfSlash + 1);
                        DateTime vLastDateModified = System.Convert.ToDateTime(System.Convert.ToDateTime(data[3]));
                        // The size field loses its last three characters before parsing, so a
                        // 7-character field keeps its first 4.
                        long size = long.Parse(data[4].Substring(0, data[4].Length - 3));
                        string os = data[5].Length > 0 ? data[5] : "UNDEFINED";
                        // These are captured before the duplicate check, so skipped records still
                        // update the values saved at the end. The last parsed line wins.
                        listMax = data[6];
                        deltaMax = data[7];
						
                        // Filtering (collation)
                        if (tblVlistpkDeltaPk.ContainsKey(vListPk))
                        {
                            StringCollection ht = (StringCollection)tblVlistpkDeltaPk[vListPk];
							
                            if (ht.Contains(deltaPk))
                            {
                                continue;
                            }
                            else
                            {
                                ht.Add(deltaPk);
                            }
                        }
                        else
                        {
                            StringCollection ht = new StringCollection();
                            tblVlistpkDeltaPk.Add(vListPk, ht);
                            ht.Add(deltaPk);
                        }

                        cmd.Parameters["tClientFname"].Value = clientFileName;
                        cmd.Parameters["tDateClient"].Value = vLastDateModified;
                        cmd.Parameters["tFolderPath"].Value = folderPath;
                        cmd.Parameters["tDeltapk"].Value = deltaPk;
                        cmd.Parameters["tSysName"].Value = os;
                        cmd.Parameters["tVlistpk"].Value = vListPk;
                        cmd.Parameters["tSpace"].Value = size;
                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception exc)
                    {
                        // A bad line is logged and skipped, and the remaining lines are still
                        // inserted.
                        log.Error(exc);
                    }
                    // Stop is checked after every line. The callback fires here, and Refresh then
                    // reports Cancelled through OnFinish.
                    if (TryStop(recoveryService))
                    {
                        if (callback != null) callback(account);
                        return RefreshDataResult.Cancelled;
                    }
                }
            }
			
            // RecoveryMax is saved only when at least one line parsed far enough to supply both
            // values.
            if (deltaMax != null && listMax != null)
            {
                recMax.DeltaMax = deltaMax;
                recMax.ListMax = listMax;
                log.Debug("recMax.Save() recovery");
                recMax.Save();
            }
			
            return RefreshDataResult.Success;
        }

        /// <summary>
        /// Aborts only the service passed in. The caller decides which pending requests to cancel
        /// by which services it passes.
        /// </summary>
        private bool TryStop(WebClientProtocol service)
        {
            if (stop)
            {
                service.Abort();
                return true;
            }
            return false;
        }

        #endregion
    }
}
