/*
 * Keeps the state that every backup screen shares: whether a backup of this screen's kind is
 * running for the signed-in user, and the last backup date. Assigning ServiceClient subscribes to
 * the agent client's running, completed and connection-lost events. It also sets IsBackupRunning
 * from the backups the client already reports as running. Each event passes through IsMyEvent,
 * which filters by login and backup kind, and any change of IsBackupRunning to false reloads the
 * date from the subclass. Subclasses supply the commands, the existence check and the date text,
 * and use RemoveBackupset for the confirm-and-report dialogs.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Domain;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.TaskSheduler;
using DorbeVex.Client.Library.Core.User;
using DorbeVex.Client.Library.Repositories;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.Utilities;
using DorbeVex.Common;
using DorbeVex.ObraLio.Contracts;

// ReSharper disable InconsistentlySynchronizedField

namespace PresentationLibW.ViewModel
{
    internal abstract class BackupBaseViewModel : NotificationObject, IBackupViewModel
    {
        protected readonly Build build;
        private readonly object sync = new object();
        /// <summary>
        /// Backup category of this instance; IsMyEvent accepts an agent event only when the event's
        /// backup type maps to options that include this flag.
        /// </summary>
        private readonly BackupOption kind;

        protected readonly GenericHomePageViewModel parentViewModel;

        private bool isBackupRunning;
        private IAgentServiceClient serviceClient;
        /// <summary>
        /// Login copied once in the constructor; IsMyEvent compares against this copy, so a later
        /// change of the parent's account is not seen.
        /// </summary>
        private readonly string myUser;
        private string lastBackupDate;

        protected BackupBaseViewModel(GenericHomePageViewModel parentViewModel, Build build, BackupOption kind)
        {
            this.build = build;
            this.kind = kind;
            this.parentViewModel = parentViewModel;
            this.myUser = this.parentViewModel.Account.Login;
        }

        public virtual DelegateCommand<object> StartBackupCommandWithParam { get; set; }
        public virtual DelegateCommand StartBackupCommand { get; set; }
        public virtual DelegateCommand RunSetupWizardCommand { get; set; }
        public virtual DelegateCommand RemoveBackupCommand { get; set; }
        public string LastBackupDate
        {
            get
            {
                // Loaded lazily on the first read; the subclass text is then cached until
                // IsBackupRunning turns false or the setter assigns a new value.
                if (this.lastBackupDate == null)
                {
                    this.lastBackupDate = this.GetLastBackupDate();
                }
                return this.lastBackupDate;
            }
            set
            {
                // PropertyChanged is raised only on a real change, so the reload after a finished
                // backup is silent when the date text is unchanged.
                if (this.lastBackupDate != value)
                {
                    this.lastBackupDate = value;
                    RaisePropertyChanged(() => this.LastBackupDate);
                }
            }
        }
        public virtual string BackupSchedule { get; set; }
        public virtual string LastBackupDuration
        {
            get { return "1 min 30 seconds"; }
        }
        public DelegateCommand<string> RecoveryWizardCommand { get; set; }

        public bool IsBackupRunning
        {
            get { return this.isBackupRunning; }
            private set
            {
                if (this.isBackupRunning != value)
                {
                    // Applies the application culture to the current thread, which can be an agent
                    // event thread, before change handlers run and the date is rebuilt on it.
                    LocalizationManager.SetAppCultureToCurrentThread();
                    this.isBackupRunning = value;
                    RaisePropertyChanged(() => this.IsBackupRunning);
                    // Only the running-to-stopped transition reloads the date. For example,
                    // BackupCompleted for this user flips true to false and LastBackupDate is read
                    // again from the subclass.
                    if (!this.isBackupRunning)
                    {
                        this.LastBackupDate = this.GetLastBackupDate();
                    }
                }
            }
        }

        public void RefreshBackupsetExists()
        {
            // Lets the view re-query the existence check, which subclasses evaluate on each read
            // rather than caching.
            this.RaisePropertyChanged(() => this.IsBackupsetAlreadyExist);
        }

        public abstract bool IsBackupsetAlreadyExist { get; }

        public IAgentServiceClient ServiceClient
        {
            get { return this.serviceClient; }
            set
            {
                // The old client is detached first so its events can no longer change this
                // instance, and IsBackupRunning is reset before the new client is inspected.
                if (this.serviceClient != null)
                {
                    this.DisconnectFrom(this.serviceClient);
                }

                this.serviceClient = value;

                if (this.serviceClient != null)
                {
                    this.ConnectTo(this.serviceClient);
                }

            }
        }

        protected abstract string GetLastBackupDate();

        private void DisconnectFrom(IAgentServiceClient client)
        {
            client.BackupRunning -= this.ClientOnBackupRunning;
            client.BackupCompleted -= this.ClientOnBackupCompleted;
            client.ConnectionLost -= this.ClientOnConnectionLost;

            // Because of this reset, swapping the client or clearing it to null shows no running
            // backup until the new client reports one.
            this.IsBackupRunning = false;
        }

        private void ConnectTo(IAgentServiceClient client)
        {
            // The lock is held while subscribing and scanning, so the event handlers, which take
            // the same lock, wait until the initial running state is set.
            lock (this.sync)
            {

                client.BackupRunning += this.ClientOnBackupRunning;
                client.BackupCompleted += this.ClientOnBackupCompleted;
                client.ConnectionLost += this.ClientOnConnectionLost;

                // Backups already running when the client is attached raise no BackupRunning
                // event, so the snapshot is scanned; one match is enough to set the flag.
                IEnumerable<Tuple<string, BackupType>> runningBackups = client.RunningBackups;
                foreach (Tuple<string, BackupType> pair in runningBackups)
                {
                    if (this.IsMyEvent(pair.Item1, pair.Item2))
                    {
                        this.IsBackupRunning = true;
                        break;
                    }
                }
            }
        }

        private void ClientOnConnectionLost(object sender, EventArgs eventArgs)
        {
            // With the connection gone no completion event can arrive, so the running flag is
            // cleared here instead.
            lock (this.sync)
            {
                this.IsBackupRunning = false;
            }
        }

        private void ClientOnBackupCompleted(string username, BackupType backupType)
        {
            if (this.IsMyEvent(username, backupType))
            {
                lock (this.sync)
                {
                    this.IsBackupRunning = false;
                }
            }
        }

        private void ClientOnBackupRunning(string username, BackupType backupType)
        {
            if (this.IsMyEvent(username, backupType))
            {
                lock (this.sync)
                {
                    this.IsBackupRunning = true;
                }
            }
        }

        /// <summary>
        /// Accepts only the same login, compared ordinally ignoring case, and a backup type whose
        /// mapped options contain this instance's kind; a null or empty user name never matches.
        /// </summary>
        private bool IsMyEvent(string username, BackupType btype)
        {
            if (string.IsNullOrEmpty(username))
            {
                return false;
            }

            if (!username.Equals(this.myUser, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return BackupOptionHelper.From(btype).HasFlag(this.kind);
        }

        protected void RemoveBackupset(RemoveBackupsetFunc removeBackupsetFunc, string backupsetType)
        {
            // Placeholder 0 takes the backupset label from the subclass, and placeholder 1 a line
            // break inside the question.
            string msg = string.Format(Resources.BackupBaseViewModel_RemoveBackupset__0__backupset_will_be_completely_deleted__1__Do_you_want_to_continue_,
                    backupsetType,
                    Environment.NewLine);

            if (ElriVia.Show(null, msg,
                ApplicationSettings.ApplicationCaptionBranded,
                ElriViaButtons.YesNo,
                System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
            {
                bool bMarkedForDeletion;
                string dialogCaption;

                // The delegate gets the global account and reports through out parameters whether
                // the set was only marked for deletion, plus an extra caption to show.
                bool isRemovedSuccessfully = removeBackupsetFunc.Invoke(Global.Account, out bMarkedForDeletion, out dialogCaption);

                // Raised whether or not removal succeeded, so the view re-reads the existence
                // check after any attempt.
                this.RaisePropertyChanged(() => this.IsBackupsetAlreadyExist);

                if (isRemovedSuccessfully)
                {
                    // A set only marked for deletion is reported with a warning icon and its
                    // caption appended on a new line; a full deletion uses the information icon.
                    var messageIcon = bMarkedForDeletion ? System.Windows.Forms.MessageBoxIcon.Warning : System.Windows.Forms.MessageBoxIcon.Information;

                    string messageBoxText = string.Format(
                        Resources.BackupBaseViewModel_RemoveBackupset__0__backupset_successfully_deleted_,
                        backupsetType);

                    if (bMarkedForDeletion)
                        messageBoxText += Environment.NewLine + dialogCaption;

                    ElriVia.Show(null, messageBoxText,
                        ApplicationSettings.ApplicationCaptionBranded,
                        ElriViaButtons.OK,
                        messageIcon);
                }
                else
                {
                    string messageBoxText = Resources.BackupBaseViewModel_RemoveBackupset_Unable_to_delete_backupset;
                    // When the internet service reports down, the failure text gains a no-internet
                    // line.
                    if (!VALSAFEN.Client.Core.AppServices.InternetService.IsUp)
                        messageBoxText += Environment.NewLine + Resources.NoInternet;

                    ElriVia.Show(null, messageBoxText,
                        ApplicationSettings.ApplicationCaptionBranded,
                        ElriViaButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Subclasses return from their start and wizard actions when this yields true, so a true
        /// result cancels the action.
        /// </summary>
        protected bool RefreshAuthAndHardCheckMfa()
        {
            return Global.Account.RefreshInformationAndCheckMfa();
        }
    }
}
