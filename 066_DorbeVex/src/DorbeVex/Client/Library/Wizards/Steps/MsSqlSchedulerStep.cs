/*
 * Validates and schedules SQL Server backups as a step of the setup wizard. On submit, it checks
 * each database selected for backup. The login must hold the needed server roles, and the server
 * must be able to write to the database's temp backup folder. If both pass, the base step saves
 * and starts the backup, and the configured backup set is reported in the background. The write
 * test starts a real SMO full backup into the temp folder and aborts it at its first progress
 * notification, so the _backup and _backupToTempFails fields carry state between the backup call
 * and its event handler. Any failed check shows a warning and throws PreventWizardStepException to
 * keep the wizard on this step.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using Operations;
using Operations.Logger;
using System.Linq;
using System.Windows.Forms;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.SQL;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Recovery.CM;
using VALSAFEN.Client.Core.Localization;
using VALSAFEN.Client.Core.Schedule;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using DorbeVex.Client.Library.Core.TaskScheduler;
using DorbeVex.Client.Library.Exceptions;
using DorbeVex.Client.Library.MVP.Presenters;
using DorbeVex.Client.Library.MVP.Views;
using DorbeVex.Client.Library.Properties;
using DorbeVex.Client.Library.UI;

namespace DorbeVex.Client.Library.Wizards.Steps
{
    public class MsSqlSchedulerStep : ServerSchedulerStep
    {
        #region Fields

        private static readonly ILog Log = LogManager.GetLog(typeof(MsSqlSchedulerStep));

        /// <summary>
        /// The trial backup of the database being checked, set by GetFakeBackup and read by
        /// OnBackupPercentComplete to abort it.
        /// </summary>
        private Microsoft.SqlServer.Management.Smo.Backup _backup;
        /// <summary>
        /// Becomes true only once a trial backup reports progress, so a later SqlException can be
        /// told apart from a backup that never started writing.
        /// </summary>
        private bool _backupToTempFails;
   
        #endregion

        #region Constructors and Destructors

        public MsSqlSchedulerStep()
        {
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Builds the daily full and incremental task times from the step's settings, using null
        /// for a disabled kind, and hands both to the scheduler under the account login; any
        /// exception is logged and reported as false instead of being thrown.
        /// </summary>
        protected override bool SaveTask()
        {
            try
            {
                TaskTimeDaily fullTaskTime = EnableFullSchedule
                                     ? new TaskTimeDaily(StartTime, FullBackupDaysInterval, VALSAFEN.Integration.Scheduler2.Settings.SchedulingSettings.TimeFormat)
                                     : null;
                // When full backups are also scheduled, the incremental series starts one interval
                // later: StartTime Monday 10:00 with an interval of 1 day gives an incremental
                // start of Tuesday 10:00, while with full backups off it starts at StartTime.
                TaskTimeDaily incrTaskTime = EnableIncrementalSchedule
                                     ? new TaskTimeDaily(EnableFullSchedule ? StartTime.AddDays(IncrementalBackupDaysInterval) : StartTime,
                                                         IncrementalBackupDaysInterval, VALSAFEN.Integration.Scheduler2.Settings.SchedulingSettings.TimeFormat)
                                     : null;
                Account acc = StepContext.Account;
                
                // The scheduled tasks run under the Windows credentials chosen in the step.
                ScheduledTaskIdentity credentials = ScheduledTaskIdentity.FromCredentials(WindowsCredentials);
                BackupScheduler.ScheduleMsSqlBackup(acc.Login, fullTaskTime, incrTaskTime, credentials);
                return true;
            }
            catch ( Exception ex )
            {
                SysLog.Error(ex, ex.Message);
                return false;
            }
        }
        
        protected override void StartBackup()
        {
           BackupScheduler.StartMsSqlBackup(StepContext.Account.Credentials, BackupSessionId);
        }
        
        protected override ScheduleFullAndIncrementalTasks LoadTasks()
        {
            return BackupScheduler.LoadMSSqlTasks(StepContext.Account.Login);
        }

        public override MVP.IWizardStepPresenter GetPresenter()
        {
            var view = new ServerSchedulerStepView();
            var presenter = new MsSqlSchedulerStepPresenter(this);
            view.Presenter = presenter;
            return presenter;
        }

        /// <summary>
        /// The environment check runs first, so a PreventWizardStepException from it stops the
        /// submit before base.Submit saves or starts anything; the central management event is sent
        /// on a background task and does not hold up the wizard.
        /// </summary>
        public override void Submit()
        {
            PreBackupEnvironmentDataCheck();
            base.Submit();
            Task.Factory.StartNew(SendCentralManagementEvent);
        }

        protected override void UnSchedule()
        {
            BackupScheduler.UnscheduleMSSqlBackup(StepContext.Account.Login, VALSAFEN.SDK.Contracts.DataContracts.Enums.BackupScheduleTypes.All);
        }

        #endregion

        #region Methods

        /// <summary>
        /// For each selected database the role check runs, then a trial backup into its temp
        /// folder. A trial passes only when the backup reported progress and then failed with a
        /// SqlException, which is what the abort in OnBackupPercentComplete produces; no progress,
        /// a non-SQL error or no nested exception shows the folder-permission warning and stops the
        /// step.
        /// </summary>
        private void PreBackupEnvironmentDataCheck()
        {
            using (var operation = OperationExt.Operation(this))
            {
                // When the task is to run without a logged-on user, Windows-authenticated
                // databases are first checked against the task credentials.
                if (RunWhenNotLoggedOn) 
                    LimitedCheckForAccessibilityToSourceDatabases();
                
                foreach (ServerDatabase database in StepContext.Databases.Where(db => db.SelectedForBackup))
                {
                    CheckServerPermissions(database);
                    try
                    {
                        // Reset per database so progress from an earlier database's trial cannot
                        // count for this one.
                        _backupToTempFails = false;
                        _backup = GetFakeBackup(database.DatabaseID, database.TempBackupFolder + @"\upload.data");
                        _backup.PercentComplete += OnBackupPercentComplete;
                        ServerConnection scon = MsSqlDatabaseHelper.GetServerConnection(database);
                        // Blocks until the backup ends; with notification at every 1 percent, the
                        // handler aborts it as soon as writing starts, so the trial stops early
                        // instead of copying the whole database.
                        _backup.SqlBackup(new Server(scon));
                    }
                    catch (Exception err)
                    {
                        // The SqlException is looked for two levels below the caught exception, as
                        // returned by GetInnerException.
                        Exception ex = GetInnerException(err);

                        if (!(ex is SqlException) || !_backupToTempFails)
                        {
                            operation.Error(err, "Check permissions for database {0} failed. System error message: {1}", database.DatabaseID, err.Message);
                            ShowServerNoPermissionsToAttachedFolder(database);
                            throw new PreventWizardStepException();
                        }
                        // This is the expected outcome of the aborted trial, so it is logged at
                        // info level and the loop goes on to the next database.
                        operation.Info(err, "Check permissions for database {0} failed. System error message: {1}", database.DatabaseID, err.Message);
                    }
                    
                }
            }
        }

        /// <summary>
        /// Returns the inner exception of the inner exception, or null when the first level is
        /// missing; when only one level exists, the result is that level's null InnerException.
        /// </summary>
        private Exception GetInnerException(Exception parentException)
        {
            Exception innerException = parentException.InnerException;
            if (innerException != null)
                return innerException.InnerException;
            
            return null;
        }

        /// <summary>
        /// Passes only when the login is sysadmin on the server and both db owner and backup
        /// operator for the database; if any of the three helpers returns false, the credential
        /// warning is shown.
        /// </summary>
        private void CheckServerPermissions(ServerDatabase database)
        {
            using (var operation = OperationExt.Operation(this))
            {
                try
                {
                    if (!MsSqlDatabaseHelper.IsServerSysAdmin(database) ||
                        !MsSqlDatabaseHelper.IsDbOwner(database) ||
                        !MsSqlDatabaseHelper.IsDbBackupoperator(database))
                    {
                        ShowInvalidCredentialOrInsufficientRightMessage(database);
                        throw new PreventWizardStepException();
                    }
                }
                catch (PreventWizardStepException)
                {
                    throw;
                }
                catch (Exception err)
                {
                    operation.Error(err, "Check permissions for database {0} failed. System error message: {1}",database.DatabaseID, err.Message);
                    ShowServerNoPermissionsToAttachedFolder(database);
                    throw new PreventWizardStepException();
                }
            }
        }

        /// <summary>
        /// Checks only databases that are selected and use Windows authentication:
        /// credentials.DomainAndLogin must equal the current Windows identity name, ignoring case,
        /// and a mismatch on any such database shows the warning and stops the step.
        /// </summary>
        private void LimitedCheckForAccessibilityToSourceDatabases()
        {
            foreach (ServerDatabase database in StepContext.Databases.Where(db => db.SelectedForBackup && db.WindowsAuthorizationUsed))
            {
                // A fresh identity is taken per database and disposed in the finally block even
                // when the exception is thrown.
                var wi = System.Security.Principal.WindowsIdentity.GetCurrent();
                try
                {
                    if (!string.Equals(credentials.DomainAndLogin, wi.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        ShowInvalidCredentialOrInsufficientRightMessage(database);
                        throw new PreventWizardStepException();
                    }
                }
                finally
                {
                    wi.Dispose();
                }
            }
        }

        /// <summary>
        /// Runs on the first progress notification of the trial backup: it records that writing
        /// began and then aborts, which makes SqlBackup end with an exception that
        /// PreBackupEnvironmentDataCheck treats as success.
        /// </summary>
        private void OnBackupPercentComplete( object sender, PercentCompleteEventArgs e )
        {
            _backupToTempFails = true;
            _backup.Abort();
        }

        /// <summary>
        /// Configures a full, non-incremental database backup with checksums to a single file
        /// device; PercentCompleteNotification = 1 makes progress events fire from the first
        /// percent, which the abort relies on.
        /// </summary>
        private Microsoft.SqlServer.Management.Smo.Backup GetFakeBackup(string dbName, string path)
        {
            _backup = ServerConnectionFactory.GetSqlSmoBackup();
            _backup.Action = BackupActionType.Database;
            _backup.Database = dbName;
            _backup.Devices.Add(new BackupDeviceItem(path, DeviceType.File));
            _backup.Checksum = true;
            _backup.ContinueAfterError = true;
            _backup.PercentCompleteNotification = 1;
            _backup.Incremental = false;
            _backup.LogTruncation = BackupTruncateLogType.Truncate;
            return _backup;
        }

        /// <summary>
        /// Formats the localized text with the server unit name and database id and shows it owned
        /// by the application's main form.
        /// </summary>
        private static void ShowInvalidCredentialOrInsufficientRightMessage(ServerDatabase database)
        {
            string msg = LocalizationHelper.GetLocalString(Resources.MsSqlSchedulerStep_InvalidCredentialOrInsufficientRightMessage, typeof(Resources));
            ElriVia.Show(GetWizardForm(), string.Format(msg, database.ServerUnit.Name, database.DatabaseID), ElriViaButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Picks the most specific warning it can: if the agent reports that the SQL Server process
        /// cannot write to the temp folder, that message is shown; if the check passes or any part
        /// of it fails, the generic invalid-settings message is shown instead.
        /// </summary>
        private void ShowServerNoPermissionsToAttachedFolder(ServerDatabase database)
        {
            string msg = null;
            try
            {
                var sql = MsSqlDatabaseHelper.GetServerConnection(database);
                // The server's OS process id is sent to the agent as ProcessId, together with the
                // temp folder to test.
                var pid = Convert.ToInt32(sql.ExecuteScalar("select SERVERPROPERTY('ProcessID')"));

                var checkRequest = new ObraLio.Contracts.ProcessHasWritePermissionRequest
                {
                    ProcessId = pid,
                    DirectoryPath = database.TempBackupFolder
                };

                var check = StepContext.AgentServiceClient.ProcessHasWritePermission(checkRequest);

                if (!check)
                {
                    msg = LocalizationHelper.GetLocalString(Resources.MsSqlSchedulerStep_ServerNoWritePermissionToShare, typeof(Resources));
                    msg = string.Format(msg, database.ServerUnit.Name, database.TempBackupFolder);
                }
            }
            catch (Exception ex)
            {
                // A failed check only falls back to the generic message below.
                Log.Info(ex, "Check permissions for attached temppath {0} failed. System error message: {1}", database.ServerUnit.Name, ex.Message);
            }

            if (string.IsNullOrWhiteSpace(msg))
            {
                msg = LocalizationHelper.GetLocalString(Resources.MsSqlSchedulerStep_InvalidBackupSettingsMessage, typeof(Resources));
                msg = string.Format(msg, database.ServerUnit.Name, database.DatabaseID);
            }

            ElriVia.Show(GetWizardForm(), msg, ElriViaButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Returns the main window as a Form, or null when there is no main window or it is not a
        /// WinForms form; the Process object is disposed, the form is not.
        /// </summary>
        private static Form GetWizardForm()
        {
            using (Process proc = Process.GetCurrentProcess())
            {
                IntPtr hwnd = proc.MainWindowHandle;
                System.Windows.Forms.Control c = System.Windows.Forms.Control.FromHandle(hwnd);
                return c as Form;
            }
        }

        /// <summary>
        /// Reports the configured MS SQL backup set with the same session id the backup uses.
        /// </summary>
        private void SendCentralManagementEvent()
        {
            var cmSender = new CentralManagementEventSender(StepContext.Account);
            cmSender.SendBackupsetIsConfiguredEvent(ObraLio.Contracts.BackupType.MsSql, null, BackupSessionId.Value);
        }

        #endregion
    }
}
