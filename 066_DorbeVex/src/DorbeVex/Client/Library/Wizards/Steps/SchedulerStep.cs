/*
 * Final wizard step for online file backup: it holds the schedule, run-now, credential, report and
 * retention choices edited by its presenter, and on submit persists them and applies them to the
 * backup scheduler. Init must run before the retention properties are used; it fills in the stored
 * task time and defaults. The email-report and local-backup sub-presenters feed into IsValid.
 * Submit runs a fixed sequence of saves, live-protect and schedule updates, a background event and
 * an optional immediate backup, and turns failures into SchedulerException except
 * CannotGoNextException, which passes through.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Backup.FileFolderPolicy;
using VALSAFEN.Client.Core.Engines.Recovery.CM;
using VALSAFEN.Client.Core.Schedule;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount;
using VALSAFEN.Integration.Scheduler2.Settings;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.Impersonation;
using DorbeVex.Client.Library.Core.TaskScheduler;
using DorbeVex.Client.Library.Exceptions;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Presenters;
using DorbeVex.Client.Library.MVP.Views;
using DorbeVex.Client.Library.Properties;
using DorbeVex.Client.Library.UI;
using ApplicationSettings = VALSAFEN.Client.Core.Settings.ApplicationSettings;
using Settings = VALSAFEN.Integration.Scheduler2.Settings;
using Operations;

namespace DorbeVex.Client.Library.Wizards.Steps
{
    public class SchedulerStep : WizardStep<IBackupsetContext>
    {
        /// <summary>
        /// Loaded in Init and saved in Submit; the RemoveUnchanged and RemoveDeleted properties
        /// read and write it directly.
        /// </summary>
        private FileFolderRetentionPolicyConfiguration _retentionPolicyConfig;
        private IEmailReportPresenter _emailReport;
        private ILocalBackupConfigurationPresenter _localBackupConfig;
        private bool _ignorePolicy;
        private bool _runBackupNow;
        private bool _runScheduledBackup;
        private bool _runWhenNotLoggedOn;
        private TaskTimeBase _taskTime;
        private WindowsCredentials _windowsCredentials;
        private SchedulerStepPresenter _presenter;

        #region Constructors and Destructors

        /// <summary>
        /// A new step defaults to starting a backup right away.
        /// </summary>
        public SchedulerStep()
        {
            RunBackupNow = true;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Needs at least one run option, and credentials when running without a logged-on user;
        /// the email report must be valid only when reports are enabled in the build; the local
        /// backup presenter must be set and valid; a scheduled run needs a valid TaskTime. For
        /// example, a valid scheduled time with LocalBackupConfig still null gives false.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                bool isValid = RunBackupNow || RunScheduledBackup || RunWhenNotLoggedOn;
                if (RunWhenNotLoggedOn)
                    isValid &= WindowsCredentials != null;

                bool emailReportPresenterValid = (BuildSettings.BackupReportsEnabled) ? EmailReport?.IsValid == true : true;
                bool localBackupPresenterValid = LocalBackupConfig?.IsValid == true;
                return isValid && emailReportPresenterValid && (!RunScheduledBackup || TaskTime.IsValid) && localBackupPresenterValid;
            }
        }

        public IEmailReportPresenter EmailReport
        {
            get
            {
                return _emailReport;
            }
            // The setter raises a change for IsValid because validity depends on the newly
            // assigned presenter.
            set
            {
                _emailReport = value;
                OnPropertyChanged(nameof(IsValid));
            }
        }

        public ILocalBackupConfigurationPresenter LocalBackupConfig
        {
            get
            {
                return _localBackupConfig;
            }
            // As with EmailReport, validity is re-evaluated when this is assigned.
            set
            {
                _localBackupConfig = value;
                OnPropertyChanged(nameof(IsValid));
            }
        }

        public bool IgnorePolicy
        {
            get
            {
                return _ignorePolicy;
            }

            set
            {
                _ignorePolicy = value;
            }
        }

        public bool RunBackupNow
        {
            get
            {
                return _runBackupNow;
            }

            set
            {
                _runBackupNow = value;
            }
        }

        public bool RunScheduledBackup
        {
            get
            {
                return _runScheduledBackup;
            }

            set
            {
                _runScheduledBackup = value;
            }
        }

        public bool RunWhenNotLoggedOn
        {
            get
            {
                return _runWhenNotLoggedOn;
            }

            set
            {
                _runWhenNotLoggedOn = value;
            }
        }

        public TaskTimeBase TaskTime
        {
            get
            {
                return _taskTime;
            }

            set
            {
                _taskTime = value;
            }
        }

        public WindowsCredentials WindowsCredentials
        {
            get
            {
                return _windowsCredentials;
            }

            set
            {
                _windowsCredentials = value;
            }
        }

        public Account Account
        {
            get
            {
                return StepContext.Account;
            }
        }

        public SchedulerStepPresenter Presenter
        {
            get
            {
                return _presenter;
            }
            set
            {
                _presenter = value;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Loads the retention configuration and the existing online backup task and derives the
        /// step's defaults from them.
        /// </summary>
        public override void Init()
        {
            using (var operation = OperationExt.Operation(this))
            {
                base.Init();

                var config = StepContext.Account.Settings;
                _retentionPolicyConfig = FileFolderRetentionPolicyConfiguration.LoadConfiguration(config);

                ScheduleTask task;
                try
                {
                    task = BackupScheduler.LoadOnlineBackupTask(StepContext.Account.Login);
                    // Uses the first run time of the stored task, or a daily time at the current
                    // moment when there is no task; a failed load is logged and gets the same
                    // default.
                    TaskTime = task?.GetTaskFirstTime() ??
                               new TaskTimeDaily(DateTime.Now, Settings.SchedulingSettings.TimeFormat);
                }
                catch (Exception ex)
                {
                    operation.Error(ex);
                    task = null;
                    TaskTime = new TaskTimeDaily(DateTime.Now, Settings.SchedulingSettings.TimeFormat);
                }
                // Scheduling is on by default on the account's first launch or whenever a task
                // already exists.
                RunScheduledBackup = StepContext.Account.IsFirstAppLaunch || task != null;

                // Users outside the admin group run unattended whenever scheduled, under the
                // LocalSystem credentials; for admins these values are left as they are.
                if (!WindowsUserContext.AmIInAdminGroup())
                {
                    RunWhenNotLoggedOn = RunScheduledBackup;
                    if (RunWhenNotLoggedOn)
                        WindowsCredentials = WindowsUserContext.LocalSystemCredentials;
                }
            }
        }
        
        /// <summary>
        /// Order: account first-launch data, the easy-backup notification (which may throw
        /// CannotGoNextException), scanner and protect settings, configuration counters, report and
        /// local backup settings, live protect, schedule, background event, retention policy, then
        /// the optional immediate backup.
        /// </summary>
        public override void Submit()
        {
            try
            {
                Account account = StepContext.Account;
                // On first launch the flag is cleared, the current Windows user SID is stored only
                // if the account has none yet, and the account is saved.
                if ( account.IsFirstAppLaunch )
                {
                    account.IsFirstAppLaunch = false;
                    var sid = System.Security.Principal.WindowsIdentity.GetCurrent().User?.Value;
                    if ( string.IsNullOrEmpty( account.SID ) && !string.IsNullOrEmpty(sid))
                    {
                        account.SID = sid;
                    }
                    new AccountRepository( VALSAFEN.Client.Core.DB.DB.Config() ).Save( StepContext.Account );
                }
                DoCheckIfNewUserIsPaysEnabled();
                StepContext.ScannerRepository.Save( StepContext.Scanner.SmartScannerSettings );
                // Protected items are saved only when a protect manager exists.
                if ( StepContext.ProtectManager != null )
                {
                    OnlineBackupRepository.Save(StepContext.Account.Login, StepContext.ProtectManager, true);
                }

                // The files count falls back to 0 without a protect manager.
                Config.Instance.BackupSetFilesCount = GetProtectedFilesCount();
                Config.Instance.BackupSetFilesSize = StepContext.BackupsetSize;
                Config.Instance.Save();

                if ( EmailReport != null && BuildSettings.BackupReportsEnabled )
                {
                    EmailReport.Save();
                }
                // Saved only when local backup is enabled in the configuration and a presenter was
                // attached.
                if (Config.Instance.LocalBackupEnabled)
                {
                    LocalBackupConfig?.Save();
                }

                // A missing protect manager counts as live protect disabled, so live protect is
                // stopped.
                bool startLiveProtect = StepContext.ProtectManager?.GetIsLiveProtectEnabled() == true;
                if ( startLiveProtect )
                {
                    StartLiveProtect();
                }
                else
                {
                    StopLiveProtect();
                }
                
                // With IgnorePolicy set, the existing schedule is left untouched; otherwise it is
                // created or removed to match RunScheduledBackup.
                if ( !IgnorePolicy )
                {
                    if ( RunScheduledBackup )
                    {
                        ScheduleOnlineBackup();
                    }
                    else
                    {
                        UnscheduleOnlineBackup();
                    }
                }

                // One session id is shared by the configured event and the backup started below.
                Guid sessionId = Guid.NewGuid();
                Task.Factory.StartNew(()=>
                {
                    var cmSender = new CentralManagementEventSender( StepContext.Account );
                    cmSender.SendBackupsetIsConfiguredEvent( ObraLio.Contracts.BackupType.Online, null, sessionId );
                });

                VALSAFEN.Client.Core.IUserSettings retentionPolicySettings = StepContext.Account.Settings;
                FileFolderRetentionPolicyConfiguration.SaveConfiguration(_retentionPolicyConfig, retentionPolicySettings);

                if ( RunBackupNow )
                {
                    BackupScheduler.StartOnlineBackup(StepContext.Account.Credentials, IgnorePolicy, sessionId);
                }
            }
            catch (CannotGoNextException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new SchedulerException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Runs live protect under the identity returned by CurrentIfAdminOrLocalSystem, with task
        /// hiding taken from the configuration.
        /// </summary>
        private void StartLiveProtect()
        {
            var identity = ScheduledTaskIdentity.CurrentIfAdminOrLocalSystem();
            BackupScheduler.RunLiveProtect(StepContext.Account.Login, identity.PrincipalName, Config.Instance.HideTask);
        }

        private void StopLiveProtect()
        {
            ScheduledTaskIdentity.CurrentIfAdminOrLocalSystem();
            BackupScheduler.StopLiveProtect(StepContext.Account.Login);
        }

        /// <summary>
        /// Reloads the task after removing it, and if one is still found, reports the removal as
        /// failed with a SchedulerException.
        /// </summary>
        private void UnscheduleOnlineBackup()
        {
            BackupScheduler.UnscheduleOnlineBackup(StepContext.Account.Login);

            var onlineBackupTask = BackupScheduler.LoadOnlineBackupTask(StepContext.Account.Login);

            if ( onlineBackupTask != null )
            {
                throw new SchedulerException(VALSAFEN.Client.Core.Properties.Resources.MB_UnableCreateSchedule);
            }
        }

        /// <summary>
        /// Admins schedule under the credentials chosen in the step and everyone else under
        /// LocalSystem, matching the defaults set in Init.
        /// </summary>
        private void ScheduleOnlineBackup()
        {
            WindowsCredentials credentials = WindowsUserContext.AmIInAdminGroup()
                                                 ? WindowsCredentials
                                                 : WindowsUserContext.LocalSystemCredentials;

            ScheduledTaskIdentity taskIdentityInformation = ScheduledTaskIdentity.FromCredentials(credentials);

            BackupScheduler.ScheduleOnlineBackup(Account.Login, TaskTime, taskIdentityInformation, ApplicationSettings.RunUploadAgentWithHighestPrivileges);
        }

        /// <summary>
        /// When easy backup is available but disabled by default, tells the server to set its state
        /// to false. A failure shows a Retry/Cancel dialog: Retry clears result and loops, and
        /// Cancel throws CannotGoNextException, which Submit lets through; the loop ends only when
        /// the call succeeds or Cancel is chosen.
        /// </summary>
        private void DoCheckIfNewUserIsPaysEnabled()
        {
            using (var operation = OperationExt.Operation(this))
            {
                if ( VALSAFEN.Client.Core.Global.Account.IsEasyBackupAvailable &&
                     VALSAFEN.Client.Core.Global.Account.EasyBackupState == EasyBackupState.EasyBackupDisabledByDefault )
                {
                    bool? result = null;
                    do
                    {
                        try
                        {
                            StepContext.Account.InfiniscaleServer.ChangeEasybackupState( false, System.Threading.CancellationToken.None );
                            result = true; 
                        }
                        catch ( Exception ex )
                        {
                            operation.Error( ex, "problems are happen while 'EasyBackupState' notification." );
                            DialogResult dlgResult = ElriVia.Show( null,
                                                                         VALSAFEN.Client.Core.Properties.Resources
                                                                               .CommunicationErrorMessage,
                                                                         ElriViaButtons.RetryCancel,
                                                                         MessageBoxIcon.Error
                                );

                            switch ( dlgResult )
                            {
                                case DialogResult.Cancel:
                                    throw new CannotGoNextException( ex );
                                case DialogResult.Retry:
                                    result = null;
                                    break;
                            }
                        }
                    }
                    while ( !result.HasValue );
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Zero when there is no protect manager; virtual so derived steps can count differently.
        /// </summary>
        protected virtual int GetProtectedFilesCount()
        {
            return StepContext.ProtectManager?.ProtectedFilesCount ?? 0;
        }

        /// <summary>
        /// Keeps the created presenter in Presenter and binds it to a new SchedulerStepView.
        /// </summary>
        public override IWizardStepPresenter GetPresenter()
        {
            var view = new SchedulerStepView();
            Presenter = GetPresenterCore();
            view.Presenter = Presenter;
            return Presenter;
        }

        protected virtual SchedulerStepPresenter GetPresenterCore()
        {
            return new SchedulerStepPresenter(this);
        }

        /// <summary>
        /// These retention properties need Init to have loaded the configuration, since the field
        /// is null before that.
        /// </summary>
        public bool RemoveUnchangedRetentionPolicyEnabled
        {
            get
            {
                return _retentionPolicyConfig.RemoveUnchangedEnabled;
            }
            set
            {
                _retentionPolicyConfig.RemoveUnchangedEnabled = value;
            }
        }

        public int? RemoveUnchangedAfterDays
        {
            get
            {
                return _retentionPolicyConfig.RemoveUnchangedAfterDays;
            }
            set
            {
                _retentionPolicyConfig.RemoveUnchangedAfterDays = value;
            }
        }

        public bool RemoveDeletedRetentionPolicyEnabled
        {
            get
            {
                return _retentionPolicyConfig.RemoveDeletedEnabled;
            }
            set
            {
                _retentionPolicyConfig.RemoveDeletedEnabled = value;
            }
        }

        public int? RemoveDeletedAfterDays
        {
            get
            {
                return _retentionPolicyConfig.RemoveDeletedAfterDays;
            }
            set
            {
                _retentionPolicyConfig.RemoveDeletedAfterDays = value;
            }
        }
        #endregion
    }
}
