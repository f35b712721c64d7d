/*
 * Drives one backup kind's tile on the home page, where each subclass supplies the backup kind,
 * wizards, tooltips and how the last backup date is read. The backup kind and the login captured
 * at construction filter the agent client's events, so IsBackupRunning only tracks this user's
 * backups of this kind. Setting ServiceClient moves the event subscriptions from the old client to
 * the new one, and the event handlers share a lock with ConnectTo. When a backup stops, the cached
 * last-backup text is refreshed. Visibility, availability and the commands that depend on them are
 * chained through change notifications.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Input;
using Operations.Logger;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Agent;
using VALSAFEN.Client.Core.AppServices;
using VALSAFEN.Client.Core.Engines;
using VALSAFEN.Client.Core.Engines.Backup.SmartScanner;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Localization;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.Pelnotia;
using VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount;
using VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService;
using VALSAFEN.Contracts.Shared;
using VALSAFEN.Core;
using VALSAFEN.UI.Shared;
using VALSAFEN.UI.Shared.Infrastructure;
using DorbeVex.Client.Library.Properties;
using DorbeVex.Client.Library.UI;
using ICommand = System.Windows.Input.ICommand;
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories;
using System.Threading;
using System.Windows.Threading;

// ReSharper disable once CheckNamespace
namespace PresentationLibW.ViewModel.Backup
{
    internal abstract class BackupBaseViewModel : ViewModelBase, IBackupViewModel
    {
        /// <summary>
        /// Flag compared against the backup option derived from each agent event's backup type, in
        /// IsMyEvent.
        /// </summary>
        private readonly BackupOption _kind;
        /// <summary>
        /// Login read once in the constructor, so a later change of account on the parent does not
        /// change which events match.
        /// </summary>
        private readonly string _myUser;

        protected readonly GenericHomePageViewModel ParentViewModel;

        private bool _haveLastBackupDate;
        private bool _isAvailable;
        private bool _isBackupRunning;
        private bool _isHidden;
        private bool _isUpdating;
        private bool _isVisible;
        private string _lastBackupDate;
        private IAgentServiceClient _serviceClient;

        protected BackupBaseViewModel(GenericHomePageViewModel parentViewModel, BackupOption kind)
        {
            _kind = kind;
            ParentViewModel = parentViewModel;
            _myUser = parentViewModel.Account.Login;
        }

        /// <summary>
        /// Computed on first read and cached, then recomputed only when IsBackupRunning turns
        /// false; subclasses set HaveLastBackupDate while computing it, so that flag is current
        /// only after this property has been read.
        /// </summary>
        public string LastBackupDate => _lastBackupDate ?? (_lastBackupDate = GetLastBackupDate());

        public ICommand GoToHistoryCommand => CommandManager.Get(() =>
        {
            ResolveUrlResult result;
            using (var ws = WS.Init<IClientService>())
            {
                // The request is built inside the callback, so each call takes the token from the
                // credentials provider that CallWithTokenRenew supplies.
                result = AuthHelper.CallWithTokenRenew(credentialsProvider =>
                {
                    var response = ws.Channel.ResolveUrl(new ResolveUrlRequest
                    {
                        AuthenticationToken = credentialsProvider.AuthToken,
                        SystemName = Environment.MachineName,
                        PageUrlType = HistoryPageType,
                    });
                    // Either of these two result codes is raised as InvalidAuthTokenException
                    // inside the callback instead of being returned as a response.
                    if (response.Result.ResultCode.In(ResultCode.InvalidUserNameOrPassword, ResultCode.InvalidToken))
                        throw new InvalidAuthTokenException();
                    return response;
                }, Global.Account);
            }
            // The history page is opened only on a successful result, and a failure code leaves
            // the command with no visible effect.
            if (result.Result.IsSuccess())
                ProcessHelper.RunProcess(result.Url);
        }, "GoToHistoryCommand");

        public bool IsUpdating
        {
            get { return _isUpdating; }
            protected set
            {
                if (value == _isUpdating) return;
                _isUpdating = value;
                OnPropertyChanged("IsUpdating");
            }
        }

        public ICommand GoToRequirementsCommand => CommandManager.Get(() =>
        {
            var url = GetRequirementsLink();
            // Subclasses that keep the base GetRequirementsLink return null, so the command does
            // nothing for them.
            if (!url.IsNullOrEmpty())
            {
                Process.Start(url);
            }
        }, "GoToRequirementsCommand");

        /// <summary>
        /// The full UI shows when the force setting is on or the account lacks the
        /// schedule-and-retention policy flag, and subclasses also require it before making
        /// themselves visible.
        /// </summary>
        public bool IsFullUiVisible => ApplicationSettings.ForceFullUIIfNewBackupPolicies || !Global.Account.BackupPolicyTypes.HasFlag(BackupPolicyTypes.UseBackupScheduleAndRetention);

        [ManagedCommand("IsAvailable")]
        public ICommand RecoveryWizardCommand => CommandManager.Get(RunRecoveryWizard, () => IsAvailable, "RecoveryWizardCommand");

        public bool HaveLastBackupDate
        {
            get { return _haveLastBackupDate; }
            protected set
            {
                if (value == _haveLastBackupDate) return;
                _haveLastBackupDate = value;
                OnPropertyChanged(() => HaveLastBackupDate);
            }
        }

        public virtual bool ShowLastBackup => true;


        [ManagedCommand("IsAvailable")]
        public ICommand StartBackupCommand => CommandManager.Get(StartBackup, () => IsAvailable, "StartBackupCommand");

        [ManagedCommand("IsAvailable")]
        public ICommand RunSetupWizardCommand => CommandManager.Get(RunSetupWizard, () => IsAvailable, "RunSetupWizardCommand");

        [ManagedCommand("IsAvailable")]
        public ICommand RemoveBackupCommand => CommandManager.Get(RemoveBackup, () => IsAvailable, "RemoveBackupCommand");

        public bool IsBackupRunning
        {
            get { return _isBackupRunning; }
            private set
            {
                // Notifies only on a real change, so repeated running events for the same backup
                // do not reread the last backup date.
                if (_isBackupRunning != value)
                {
                    // Setter can run on the agent client's event thread, so the application
                    // culture is applied there before the date text is built.
                    LocalizationManager.SetAppCultureToCurrentThread();

                    _isBackupRunning = value;
                    OnPropertyChanged(() => IsBackupRunning);
                    // A backup finishing (or the connection being dropped) is the point where a
                    // new last backup date may exist, so the cache is replaced and LastBackupDate
                    // is notified.
                    if (!_isBackupRunning)
                    {
                        _lastBackupDate = GetLastBackupDate();
                        OnPropertyChanged("LastBackupDate");
                    }
                }
            }
        }

        public virtual void RefreshBackupsetExists() => OnPropertyChanged(() => IsBackupsetAlreadyExist);

        public bool IsVisible
        {
            // The effective value is false while hidden, whatever the subclass set.
            get { return _isVisible && !IsHidden; }
            protected set
            {
                _isVisible = value;
                OnPropertyChanged("IsVisible");
                // IsAvailable reads IsVisible, so it is notified here as well.
                OnPropertyChanged(() => IsAvailable);
            }
        }

        public bool IsAvailable
        {
            // Availability set by a subclass counts only while the tile is visible, so hiding or
            // not showing the tile also disables the commands.
            get { return _isAvailable && IsVisible; }
            protected set
            {
                _isAvailable = value;
                OnPropertyChanged("IsAvailable");
            }
        }



        public bool IsHidden
        {
            get { return _isHidden; }
            set
            {
                _isHidden = value;
                OnPropertyChanged("IsHidden");
                // Both IsVisible and IsAvailable read IsHidden, so both are notified.
                OnPropertyChanged(() => IsVisible);
                OnPropertyChanged(() => IsAvailable);
            }
        }

        public IAgentServiceClient ServiceClient
        {
            get { return _serviceClient; }
            set
            {
                // The old client is detached first, which also resets IsBackupRunning to false
                // before the new client is connected.
                if (_serviceClient != null)
                    DisconnectFrom(_serviceClient);

                _serviceClient = value;

                if (_serviceClient != null)
                    ConnectTo(_serviceClient);
            }
        }

        protected abstract PageUrlType HistoryPageType { get; }

        /// <summary>
        /// Should be used in ViewModels instead of IsBackupsetConfigured static
        /// </summary>
        public abstract bool IsBackupsetAlreadyExist { get; }

        private void StartBackup()
        {
            // A configured backupset runs its backup on a thread-pool task so the caller is not
            // blocked; otherwise the setup wizard opens on the calling thread.
            if (IsBackupsetAlreadyExist)
                Task.Factory.StartNew(StartBackupInternal);
            else
                RunSetupWizard();
        }

        protected abstract void StartBackupInternal();

        protected virtual void RunRecoveryWizard()
        {
            throw new NotSupportedException();
        }

        protected virtual string GetRequirementsLink()
        {
            return null;
        }

        public virtual string WhyUnavailableExplanation => null;

        public abstract string BackupButtonToolTip { get; }
        public abstract string ConfigureButtonToolTip { get; }
        public abstract string BackupTypeName { get; }
        public abstract BackupTypes BackupTypeKey { get; }

        protected abstract void RunSetupWizard();

        protected abstract void RemoveBackup();

        protected abstract string GetLastBackupDate();

        private void DisconnectFrom(IAgentServiceClient client)
        {
            client.BackupRunning -= ClientOnBackupRunning;
            client.BackupCompleted -= ClientOnBackupCompleted;
            client.ConnectionLost -= ClientOnConnectionLost;
            // Without a client, no completion event can arrive for a running backup, so the state
            // is cleared.
            IsBackupRunning = false;
        }

        private readonly object _sync = new object();

        /// <summary>
        /// Subscribes first and then checks the client's list of backups already running, so a
        /// backup that started before the connection still sets IsBackupRunning.
        /// </summary>
        private void ConnectTo(IAgentServiceClient client)
        {
            // Event handlers take this same lock before changing IsBackupRunning, so a matching
            // event raised during the scan waits until the scan ends.
            lock (_sync)
            {
                client.BackupRunning += ClientOnBackupRunning;
                client.BackupCompleted += ClientOnBackupCompleted;
                client.ConnectionLost += ClientOnConnectionLost;

                // Each pair holds a user name and a backup type; the first pair that matches this
                // user and kind is enough.
                foreach (var pair in client.RunningBackups)
                {
                    if (IsMyEvent(pair.Item1, pair.Item2))
                    {
                        IsBackupRunning = true;
                        break;
                    }
                }
            }
        }

        private void ClientOnConnectionLost(object sender, EventArgs eventArgs)
        {
            lock (_sync)
            {
                // Cleared for any lost connection, since no completion event will follow.
                IsBackupRunning = false;
            }
        }

        private void ClientOnBackupCompleted(object sender, BackupCompletedEventArgs e)
        {
            if (IsMyEvent(e.UserName, e.BackupType))
            {
                lock (_sync)
                {
                    IsBackupRunning = false;
                }
            }
        }

        private void ClientOnBackupRunning(string username, BackupType backupType)
        {
            if (IsMyEvent(username, backupType))
            {
                lock (_sync)
                {
                    IsBackupRunning = true;
                }
            }
        }

        /// <summary>
        /// Matches only a non-empty user name equal to the captured login, ignoring case, and a
        /// backup type whose derived option includes this view model's kind flag.
        /// </summary>
        private bool IsMyEvent(string username, BackupType btype)
        {
            if (string.IsNullOrEmpty(username))
                return false;

            if (!username.Equals(_myUser, StringComparison.OrdinalIgnoreCase))
                return false;

            return BackupOptionHelper.From(btype).HasFlag(_kind);
        }

        /// <summary>
        /// Asks for confirmation, runs the supplied removal for the global account, and reports
        /// success, success with a warning, or failure.
        /// </summary>
        protected void RemoveBackupset(RemoveBackupsetFunc removeBackupsetFunc, string backupsetType)
        {
            // ReSharper disable once LocalizableElement
            var message = string.Format(Resources.BackupBaseViewModel_RemoveBackupset__0__backupset_will_be_completely_deleted__1__Do_you_want_to_continue_, backupsetType, Environment.NewLine);
            var result = ElriVia.Show(null, message, Global.RebrandingHolder.ApplicationCaptionBranded, ElriViaButtons.YesNo, MessageBoxIcon.Question);

            // Choosing No returns without any call or notification.
            if (result == DialogResult.Yes)
            {
                var success = removeBackupsetFunc(Global.Account, out var warning, out var resultMsg);
                // Notified whether or not removal succeeded, since a partial removal may still
                // have changed what exists.
                OnPropertyChanged(() => IsBackupsetAlreadyExist);

                if (success)
                {
                    var icon = warning ? MessageBoxIcon.Warning : MessageBoxIcon.Information;
                    // ReSharper disable once LocalizableElement
                    var msg = string.Format(Resources.BackupBaseViewModel_RemoveBackupset__0__backupset_successfully_deleted_, backupsetType);
                    // The removal's message is added only when the removal reported a warning.
                    if (warning) msg += Environment.NewLine + resultMsg;
                    ElriVia.Show(null, msg, Global.RebrandingHolder.ApplicationCaptionBranded, ElriViaButtons.OK, icon);
                }
                else
                {
                    var msg = Resources.BackupBaseViewModel_RemoveBackupset_Unable_to_delete_backupset;
                    // When the internet service is down, the failure text gets a second line
                    // saying so.
                    if (!InternetService.IsUp)
                        msg += Environment.NewLine + Resources.NoInternet;

                    ElriVia.Show(null, msg, Global.RebrandingHolder.ApplicationCaptionBranded, ElriViaButtons.OK, MessageBoxIcon.Warning);
                }

                // Lets the parent refresh its view after the removal attempt.
                ParentViewModel.ViewShown();
            }
        }

        /// <summary>
        /// Logs a faulted task's exceptions and marks each one handled so the task's failure counts
        /// as observed; the continuation runs only on a fault.
        /// </summary>
        protected static void ObserveErrors(Task task)
        {
            task.ContinueWith(t =>
                {
                    t.Exception?.Handle(exception =>
                    {
                        SysLog.Error(exception);
                        return true;
                    });
                },
                CancellationToken.None,
                TaskContinuationOptions.OnlyOnFaulted,
                TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Callers treat a true result as a reason to stop before starting a backup or opening a
        /// wizard.
        /// </summary>
        protected bool RefreshAuthAndHardCheckMfa() => Global.Account.RefreshInformationAndCheckMfa();
    }
}
