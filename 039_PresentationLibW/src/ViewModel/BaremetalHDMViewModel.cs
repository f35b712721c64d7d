/*
 * Drives a page that checks whether HDM is installed at its latest version, installs or updates
 * it, and starts it. Each long-running step runs on a background task and reports back through
 * change-notified properties such as IsBusy, BusyContent, IsHDMInstalled and the download-progress
 * values. RefreshIsInstalledState is the shared checkpoint: the constructor, the update run and a
 * failed start all call it. Failures are logged and shown as a Retry/Cancel dialog on the UI
 * dispatcher. Retry repeats the failed step and Cancel calls the go-to-main-page callback.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using JetBrains.Annotations;
using Operations;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;
using VALSAFEN.SDK.Tools.Runners;
using VALSAFEN.UI.Shared;
using VALSAFEN.UI.Shared.Infrastructure;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.Jallero.VersionManagers;
using DorbeVex.Client.Library.Tools;
using DorbeVex.Client.Library.UI;
using ICommand = System.Windows.Input.ICommand;
using DorbeVex.Common;
using Updater.Shared;
using VALSAFEN.SDK;
using VALSAFEN.SDK.Contracts.DataContracts;

namespace PresentationLibW.ViewModel
{
    public class BaremetalHDMViewModel : ViewModelBase
    {
        /// <summary>
        /// Callback that leaves this page; every Cancel choice, the Back command and a successful
        /// start call it.
        /// </summary>
        private readonly Action _goToMainPage;
        private bool _isBusy;
        private string _busyContent;
        private UpdateProgressEventArgs _downloadAndUpdateProgressEventArgs;
        private bool _isHDMInstalled;
        private bool _isHDMUpdateStarted;
        /// <summary>
        /// Non-null only while an update is running. RunUpdateHDM claims it atomically, so it also
        /// works as the one-update-at-a-time guard.
        /// </summary>
        private CancellationTokenSource _updateHDMCts;

        public BaremetalHDMViewModel([NotNull] Action goToMainPage)
        {
            _goToMainPage = goToMainPage;
            // IsBusy is set before the first check starts, so the page opens in its busy state.
            // The returned task is not awaited; the check runs in the background.
            IsBusy = true;
            RefreshIsInstalledState();
        }

        /// <summary>
        /// Returns the background task so that update and start paths can block on it with Wait and
        /// then read the fresh IsHDMInstalled.
        /// </summary>
        private Task RefreshIsInstalledState()
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    IsBusy = true;
                    BusyContent = Resources.BareMetalHDMView_CheckIfInstalled_BussyMsg;
                    HDMInstalledResults result = CheckIfHDMInstalled();
                    // While another installation holds the installer, polls every 5 seconds with a
                    // waiting message. This loop has no limit on the number of attempts.
                    while (result == HDMInstalledResults.BuisyWithOtherInstallation)
                    {
                        BusyContent = Resources.BaremetalHDMViewm_Wait_For_Other_Installation;
                        Thread.Sleep(5000);
                        result = CheckIfHDMInstalled();
                    }
                    BusyContent = Resources.BareMetalHDMView_CheckIfInstalled_BussyMsg;

                    // Only InstalledLatestVersion counts as installed; any other result, including
                    // an older installed version, leaves IsHDMInstalled false.
                    if (result == HDMInstalledResults.InstalledLatestVersion)
                        IsHDMInstalled = true;
                    else
                        IsHDMInstalled = false;
                }
                catch (Exception ex)
                {
                    // The handler blocks on Dispatcher.Invoke until the dialog closes, so the
                    // finally block, and IsBusy going false, come only after the user answers.
                    ProcessRefreshStateError(ex);
                }
                finally
                {
                    IsBusy = false;
                    BusyContent = null;
                }
            });
        }

        private void ProcessRefreshStateError(Exception ex)
        {
            Log.Error(ex, "During Recovery Environment Media Builder initialization");
            // Runs on the UI thread because it shows a modal dialog. Retry starts a fresh
            // background check; Cancel leaves the page.
            Application.Current.Dispatcher.Invoke(() =>
            {
                switch (ElriVia.Show(
                    null, 
                    Resources.BaremetalHDMViewm_RefreshState_Error_Message,
                    ApplicationSettings.ApplicationCaptionBranded,
                    ElriViaButtons.RetryCancel,
                    System.Windows.Forms.MessageBoxIcon.Hand,
                    null)
                    )
                {
                    case System.Windows.Forms.DialogResult.Cancel:
                        _goToMainPage();
                        break;
                    case System.Windows.Forms.DialogResult.Retry:
                        RefreshIsInstalledState();
                        break;
                }
            });
        }

        /// <summary>
        /// Runs as an OnlyOnFaulted continuation, so task.Exception is the aggregate of what the
        /// update task threw. Retry calls RunUpdateHDM again; the update's finally block has
        /// already cleared the token source, so the retry is not refused.
        /// </summary>
        private void ProcessUpdateHDMError(Task task)
        {
            Log.Error(task.Exception, "During Recovery Environment Media Builder update");
            Application.Current.Dispatcher.Invoke(() =>
            {
                switch (ElriVia.Show(
                    null, 
                    Resources.BaremetalHDMViewm_UpdateHDM_Error_Message, 
                    ApplicationSettings.ApplicationCaptionBranded, 
                    ElriViaButtons.RetryCancel, 
                    System.Windows.Forms.MessageBoxIcon.Hand, 
                    null)
                    )
                {
                    case System.Windows.Forms.DialogResult.Cancel:
                        _goToMainPage();
                        break;
                    case System.Windows.Forms.DialogResult.Retry:
                        RunUpdateHDM();
                        break;
                }
            });
        }

        /// <summary>
        /// Reached only when a start attempt fails while HDM still reports as installed. A failure
        /// caused by HDM being missing is handled inside RunHDM and never gets here.
        /// </summary>
        private void ProcessRunHDMError(Task task)
        {
            Log.Error(task.Exception, "During start of the Recovery Environment Media Builder");
            Application.Current.Dispatcher.Invoke(() =>
            {
                switch (ElriVia.Show(
                    null, 
                    Resources.BaremetalHDMViewm_RunHDM_Error_Message,
                    ApplicationSettings.ApplicationCaptionBranded,
                    ElriViaButtons.RetryCancel,
                    System.Windows.Forms.MessageBoxIcon.Hand, 
                    null)
                    )
                {
                    case System.Windows.Forms.DialogResult.Cancel:
                        _goToMainPage();
                        break;
                    case System.Windows.Forms.DialogResult.Retry:
                        RunHDM();
                        break;
                }
            });
        }

        private HDMInstalledResults CheckIfHDMInstalled()
        {
            // Wraps the query in a named operation scope and blocks on the SDK call's Result, so
            // it must run off the UI thread, as both of its callers do.
            using (this.Operation(0L, "CheckIfHDMInstalled"))
            {
                return SDKHelper.ExecuteWithSDK(
                    Global.Account,
                    (client, identity) => client.IsHDMInstalled(new IsHDMInstalledRequest { Identity = identity }).Result);
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }

            private set
            {
                if (value == _isBusy)
                    return;
                _isBusy = value;
                OnPropertyChanged("IsBusy");
                // IsNeedToUpdateHDM is derived from IsBusy, so it is re-announced whenever busy
                // state flips.
                OnPropertyChanged("IsNeedToUpdateHDM");
            }
        }

        public string BusyContent
        {
            get { return _busyContent; }

            private set
            {
                if (value == _busyContent)
                    return;
                _busyContent = value;
                OnPropertyChanged("BusyContent");
            }
        }

        public UpdateProgressEventArgs DownloadAndUpdateProgressEventArgs
        {
            get { return _downloadAndUpdateProgressEventArgs; }

            // Raises change notices for the three derived properties that read this value. Setting
            // null resets them to empty message, 0 and not indeterminate.
            set
            {
                _downloadAndUpdateProgressEventArgs = value;
                OnPropertyChanged("DownloadAndUpdateProgress");
                OnPropertyChanged("DownloadAndUpdateProgressMessage");
                OnPropertyChanged("DownloadAndUpdateIndeterminate");
            }
        }

        /// <summary>
        /// The attribute names IsHDMUpdateStarted, the property the can-execute check reads; the
        /// command is disabled while an update runs.
        /// </summary>
        [ManagedCommand(nameof(IsHDMUpdateStarted))]
        public ICommand UpdateHDMCommand
        {
            get
            {
                return CommandManager.Get(
                    () => RunUpdateHDM(),
                   (() => !IsHDMUpdateStarted),
                    "UpdateHDMCommand");
            }
        }

        private void RunUpdateHDM()
        {
            // Stores a new token source only if none is present. If an update is already running,
            // this call returns at once without starting a second one.
            if (Interlocked.CompareExchange(ref _updateHDMCts, new CancellationTokenSource(), null) != null)
                return;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Re-checks first, so the update starts from the current state and the refresh
                    // waits out any other installation.
                    RefreshIsInstalledState().Wait();

                    IsHDMUpdateStarted = true;
                    SDKHelper.ExecuteWithSDK(
                        Global.Account,
                        (client, identity) =>
                        {
                            new UpdateHDMJobRunner(
                                client,
                                (_ => { }),
                                (progress =>
                                 {
                                     // Converts each runner report to UI form: the percentage is
                                     // cast to int and the stage name is parsed by name into
                                     // UpdaterStages. For example, stage "Download" becomes
                                     // UpdaterStages.Download, if that member exists.
                                     DownloadAndUpdateProgressEventArgs =
                                         new UpdateProgressEventArgs(
                                         (int)progress.ProgressPercentage,
                                         (UpdaterStages)Enum.Parse(typeof(UpdaterStages), progress.CurrentStage),
                                                                  progress.IsProgressIndeterminate);
                                 }),
                                (_ => { }),
                                (__ => { }))
                                .RunAsync(identity, TimeSpan.FromMinutes(10), _updateHDMCts.Token).Wait();

                            // Refreshes after the update so IsHDMInstalled reflects the new
                            // installation and RunHDMCommand can become enabled.
                            RefreshIsInstalledState().Wait();
                        });
                }
                finally
                {
                    // Clears the guard and progress on success, failure or cancellation, so a
                    // later update or a Retry can start. There is no catch here, so exceptions
                    // reach the OnlyOnFaulted continuation.
                    _updateHDMCts = null;
                    IsHDMUpdateStarted = false;
                    DownloadAndUpdateProgressEventArgs = null;
                }
            }).ContinueWith(ProcessUpdateHDMError, TaskContinuationOptions.OnlyOnFaulted);
        }

        public ICommand BackCommand
        {
            get
            {
                return CommandManager.Get(
                    () => _goToMainPage(),
                    "BackCommand");
            }
        }

        public ICommand GoToManualCommand
        {
            get
            {
                return CommandManager.Get(
                    () => ProcessHelper.RunProcess(ApplicationSettings.UrlHDMManual,null),
                    "GoToManualCommand");
            }
        }

        public string DownloadAndUpdateProgressMessage
        {
            // These three getters fall back to null, 0 and false while no update is reporting
            // progress.
            get { return _downloadAndUpdateProgressEventArgs?.CurrentStageString; }
        }

        public int DownloadAndUpdateProgress
        {
            get { return _downloadAndUpdateProgressEventArgs?.Progress ?? 0; }
        }

        public bool DownloadAndUpdateIndeterminate
        {
            get { return _downloadAndUpdateProgressEventArgs?.IsIndeterminate ?? false; }
        }

        /// <summary>
        /// Cancel is offered only during an update whose progress is determinate. With
        /// IsHDMUpdateStarted true and DownloadAndUpdateIndeterminate true, the command is
        /// disabled.
        /// </summary>
        [ManagedCommand(nameof(IsHDMUpdateStarted), nameof(DownloadAndUpdateIndeterminate))]
        public ICommand CancelUpdateHDMCommand
        {
            get
            {
                return CommandManager.Get(
                    (() => _updateHDMCts?.Cancel()),
                    (() => IsHDMUpdateStarted && !DownloadAndUpdateIndeterminate),
                    "CancelUpdateHDMCommand");
            }
        }

        /// <summary>
        /// Starting is allowed only after a check has found the latest version installed.
        /// </summary>
        [ManagedCommand(nameof(IsHDMInstalled))]
        public ICommand RunHDMCommand
        {
            get
            {
                return CommandManager.Get(
                    () => RunHDM(),
                    (() => IsHDMInstalled),
                    "RunHDMCommand");
            }
        }

        private void RunHDM()
        {
            Task.Factory.StartNew(() =>
            {
                using (var operation = this.Operation(0L, "RunHDM"))
                {
                    try
                    {
                        // The wrapper is disposed right after StartRmb returns. Navigation back to
                        // the main page happens on the UI thread, and only if the start did not
                        // throw.
                        using (var rmbWrapper = new UpdateChannelWrapperJalleroRMB())
                            rmbWrapper.StartRmb(true);

                        Application.Current.Dispatcher.Invoke(_goToMainPage);
                    }
                    catch (Exception ex)
                    {
                        operation.Error(ex);
                        // After a failed start, re-checks installation. If HDM is no longer
                        // installed, the error is swallowed and the page falls back to offering
                        // the update. Otherwise the exception is rethrown so the Retry/Cancel
                        // dialog appears.
                        RefreshIsInstalledState().Wait();
                        if (IsHDMInstalled)
                            throw;
                    }
                }
            }).ContinueWith(ProcessRunHDMError, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// True only when no check is running and HDM is not installed. For example, with IsBusy
        /// false and IsHDMInstalled false it is true, which is the state that offers the update.
        /// </summary>
        public bool IsNeedToUpdateHDM
        {
            get { return !IsBusy && !IsHDMInstalled; }
        }

        public bool IsHDMInstalled
        {
            get { return _isHDMInstalled; }

            private set
            {
                if (value == _isHDMInstalled)
                    return;
                _isHDMInstalled = value;
                OnPropertyChanged("IsHDMInstalled");
                // Also re-announces IsNeedToUpdateHDM, which is derived from this value.
                OnPropertyChanged("IsNeedToUpdateHDM");
            }
        }

        public bool IsHDMUpdateStarted
        {
            get { return _isHDMUpdateStarted; }

            private set
            {
                if (value == _isHDMUpdateStarted)
                    return;
                _isHDMUpdateStarted = value;
                // Change notice that the ManagedCommand attributes on the update and cancel
                // commands refer to by name.
                OnPropertyChanged("IsHDMUpdateStarted");
            }
        }
    }
}
