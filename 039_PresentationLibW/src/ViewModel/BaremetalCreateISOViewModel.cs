/*
 * Drives a page that builds a bootable recovery image from a Windows ADK installation, either as
 * an ISO file or onto a removable drive. The constructor starts a background task that does
 * several things: it detects the ADK, polls for it every 10 s when it is absent, polls removable
 * drives every 5 s and runs the update check. It then clears IsBusy, or goes back to the main page
 * if the task fails. The user picks an ADK folder, whose WinPE depth is resolved asynchronously,
 * and a target file or drive. The many bool properties derive enable states from one another, so
 * each setter raises notifications for every property that reads it. CreateISO climbs from the
 * chosen folder to the ADK root, hands the target to the builder, and uses the last progress value
 * to decide between completed and reset.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Core.Jallero;
using DorbeVex.Client.Library.Core.Jallero.VersionManagers;
using DorbeVex.Client.Library.Tools;
using DorbeVex.Client.Library.UI;
using ICommand = System.Windows.Input.ICommand;
using DorbeVex.Common;
using Timer = System.Timers.Timer;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Tools;
using Resources = PresentationLibW.Properties.Resources;

namespace PresentationLibW.ViewModel
{
    public class BaremetalCreateISOViewModel : NotificationObject
    {
        private readonly UpdateChannelWrapperJalleroOld _jalleroVersionManager;
        /// <summary>
        /// Starts as Default, and AdkPath resets it to Default on every change; only a looked-up
        /// value with IsDetermined set makes the browsed folder count as valid.
        /// </summary>
        private AdkWinPeLocationInfo _selectedAdkWinPeLocationInfo = AdkWinPeLocationInfo.Default;
        /// <summary>
        /// Number of directory levels from the ADK root down to WinPE; CreateISO climbs this value
        /// minus the detected depth of parent directories to get back to the root.
        /// </summary>
        private const int AdkPathNeededDepthToWinPe = 4;
        /// <summary>
        /// Created only when the first check finds no ADK; it stops itself once a poll detects one.
        /// </summary>
        private Timer _refreshIsAdkInstalledTimer;
        private Timer _refreshRemovableDrives;
        /// <summary>
        /// Captured from the constructing thread, so the view model must be built on the thread
        /// whose dispatcher should run the drive-list updates and message boxes.
        /// </summary>
        private readonly Dispatcher _dispatcher;
        private ICommand _createISOCommand;
        private ICommand _createUSBCommand;
        private ICommand _cancelCreateISOCommand;
        private ICommand _backCommand;
        private ICommand _selectDestinationCommand;
        private ICommand _selectAdkPathCommand;
        private ICommand _goToManualCommand;
        private ICommand _openContaininFolderCommand;
        private ICommand _downloadADKCommand;

        private bool _isAdkInstalled;
        private bool _isAdkInstalledToDefaultDirectory;
        private string _isoPath;

        private int _createIsoProgress;

        private bool _isCreateISORunning;
        private bool _isCreatingFlashDrive;
        private bool _isCreateISOCompleted;
        private bool _isCreateISOCancelling;
        
        /// <summary>
        /// Changed only inside the dispatcher call in RefreshRemovableDrives and exposed directly,
        /// so the bound list sees each change.
        /// </summary>
        private readonly ObservableCollection<USBDriveInfo> _removableDrives = new ObservableCollection<USBDriveInfo>();
        private IJalleroISOBuilder _jalleroISOBuilder;
        private USBDriveInfo _selectedRemovableDrive;
        
        private string _adkPath;

        private bool _isBrowseAdkButtonEnabled = true;

        /// <summary>
        /// Replaced with a fresh source at the start of each build; Back, Cancel and the ADK lookup
        /// all use whichever source is current at that moment.
        /// </summary>
        private CancellationTokenSource _operationCancelation = new CancellationTokenSource();
        private bool _isBusy;
        private string _busyContent;

        public BaremetalCreateISOViewModel(Action goToMainPage)
        {
            _jalleroVersionManager = new UpdateChannelWrapperJalleroOld();
            _dispatcher = Dispatcher.CurrentDispatcher;
            // Stays true until the background initialization below finishes, which covers the ADK
            // check, the drive scan and the update check.
            IsBusy = true;

            // Builder errors arrive through this callback and are shown with BeginInvoke, so the
            // reporting thread queues the message box instead of waiting for the user to close it.
            _jalleroISOBuilder = new JalleroISOBuilder(ex => _dispatcher.BeginInvoke(new Action(() => ElriVia.Show(null, ex.Message, Global.RebrandingHolder.ApplicationCaptionBranded, ElriViaButtons.OK, System.Windows.Forms.MessageBoxIcon.Error, null))));
            // Progress from the builder drives CreateIsoProgress; CreateISO later reads a final
            // value of 100 as success.
            _jalleroISOBuilder.ProgressChanged += (_, progress) => { CreateIsoProgress = progress; };

            _backCommand = new DelegateCommand(() =>
            {
                // Cancels any build or ADK lookup running under the current token before leaving
                // the page.
                _operationCancelation.Cancel();
                goToMainPage();
            });

            // Shared by the first check and the polling timer; the argument adds a 5 s pause
            // before the default-directory lookup, and only the timer path passes true.
            var getIfAdkInstalled = new Func<bool, bool>((bool waitBeforeDefaultDirCheck) =>
            {
                IsAdkInstalled = _jalleroISOBuilder.IsWindowsAdkInstalled();

                if (IsAdkInstalled)
                {
                    if (waitBeforeDefaultDirCheck) Thread.Sleep(5000);
                    string defaultDirectory = _jalleroISOBuilder.GetWindowsAdkInstalledDefaultDirecoty();
                    // A null or empty directory means the ADK is installed but not at its default
                    // location, so a browsed folder is needed instead.
                    IsAdkInstalledToDefaultDirectory = !string.IsNullOrEmpty(defaultDirectory);
                    PathToToDefaultDirectory = defaultDirectory;
                }

                return IsAdkInstalled;
            });

            // Initialization runs on a worker thread, so the property setters called here raise
            // change notifications from that thread.
            Task.Factory.StartNew(() =>
            {
                getIfAdkInstalled(false);
                if (!IsAdkInstalled)
                {
                    // Polls every 10 s while the ADK is missing; with AutoReset the tick repeats
                    // until getIfAdkInstalled returns true and the handler stops the timer.
                    _refreshIsAdkInstalledTimer = new Timer(10000) { AutoReset = true };
                    _refreshIsAdkInstalledTimer.Elapsed += delegate
                    {
                        if (getIfAdkInstalled(true))
                            _refreshIsAdkInstalledTimer.Stop();
                    };
                    _refreshIsAdkInstalledTimer.Start();
                }

                _refreshRemovableDrives = new Timer(5000) { AutoReset = true };
                _refreshRemovableDrives.Elapsed += delegate { RefreshRemovableDrives(); };
                _refreshRemovableDrives.Start();
                // Called once directly so the list fills now rather than after the first 5 s tick.
                RefreshRemovableDrives();

                BusyContent = Resources.BareMetalCreateISOPage_BussyMsg;

                // Runs with no cancellation token, so IsBusy stays true until the update check
                // returns.
                _jalleroVersionManager.CheckAndStartUpdateProcess(Global.Account.Login, Global.Account.EntityId, null, CancellationToken.None);

                IsBusy = false;

            }).ContinueWith(t =>
            {
                // Runs only when the initialization task faults: it logs, shows an error on the
                // dispatcher, then navigates back to the main page; IsBusy is not cleared here.
                Log.Fatal(t.Exception, "During create iso initialization");
                _dispatcher.Invoke(new Action(() => ElriVia.Show(null, Resources.BaremetalCreateISOPage_InitializeError, Global.RebrandingHolder.ApplicationCaptionBranded, ElriViaButtons.OK, System.Windows.Forms.MessageBoxIcon.Error, null)));
                _dispatcher.Invoke(goToMainPage);
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            private set
            {
                // Skips unchanged values, unlike most setters in this class, which notify on every
                // assignment.
                if (value == _isBusy) return;
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        public string BusyContent
        {
            get { return _busyContent; }
            private set
            {
                if (value == _busyContent) return;
                _busyContent = value;
                OnPropertyChanged("BusyContent");
            }
        }

        private void RefreshRemovableDrives()
        {
            // Skipped while a build runs, so the list and the selected drive stay fixed for the
            // duration of the build.
            if (IsCreateISORunning) return;
            var drives = _jalleroISOBuilder.GetRemovableDrives().ToArray();
            // Compares drives only by Description and in order; for example, [E:, F:] against [E:]
            // differs and triggers a rebuild, while an identical sequence leaves the collection
            // and the selection untouched.
            if (!drives.Select(d => d.Description).SequenceEqual(_removableDrives.Select(d => d.Description)))
            {
                // The bound collection is cleared and refilled on the dispatcher thread; Invoke
                // blocks the timer thread until that finishes.
                _dispatcher.Invoke(() =>
                {
                    _removableDrives.Clear();
                    foreach (var drive in drives)
                        _removableDrives.Add(drive);

                    // Selection rule: keep the drive whose Description matches the previous
                    // selection, otherwise fall back to the first drive, or to null when the list
                    // is empty, which makes CreateUSBEnabled false.
                    var selectedDrive = _removableDrives.FirstOrDefault();
                    if (SelectedRemovableDrive != null)
                    {
                        foreach (var drive in _removableDrives)
                        {
                            if (string.Equals(drive.Description, SelectedRemovableDrive.Description))
                            {
                                selectedDrive = drive;
                                break;
                            }
                        }
                    }
                    SelectedRemovableDrive = selectedDrive;
                });
            }
        }

        public int CreateIsoProgress
        {
            get { return _createIsoProgress; }
            set
            {
                _createIsoProgress = value;
                // Always notifies, even for an unchanged value, and refreshes the text form
                // together with the number.
                OnPropertyChanged(() => CreateIsoProgress);
                OnPropertyChanged(() => CreateIsoProgressPercents);
            }
        }

        public string CreateIsoProgressPercents
        {
            // 100 maps to the Done text and anything else to a percent string; for example, 42
            // gives "42%".
            get { return CreateIsoProgress == 100 ? Resources.BaremetalCreateISOPage_Done : string.Format("{0}%", CreateIsoProgress); }
        }

        public ObservableCollection<USBDriveInfo> RemovableDrives
        {
            get { return _removableDrives; }
        }

        public USBDriveInfo SelectedRemovableDrive
        {
            get { return _selectedRemovableDrive; }
            set
            {
                // The drive choice feeds the USB enable state and the target texts shown in USB
                // mode.
                _selectedRemovableDrive = value;
                OnPropertyChanged(() => SelectedRemovableDrive);
                OnPropertyChanged(() => CreateUSBEnabled);
                OnPropertyChanged(() => ISOPathString);
                OnPropertyChanged(() => ISOContainingFolder);
            }
        }

        public ICommand SelectDestinationCommand
        {
            get
            {
                return _selectDestinationCommand ?? (_selectDestinationCommand = new DelegateCommand(() =>
                {
                    var fileDialog = new System.Windows.Forms.SaveFileDialog();
                    fileDialog.Filter = "ISO Images | *.iso"; // Filter files by extension
                    fileDialog.DefaultExt = "iso";
                    // CreatePrompt makes the dialog ask before a file name that does not exist yet
                    // is accepted.
                    fileDialog.CreatePrompt = true;
                    if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        ISOPath = fileDialog.FileName;
                        // A new destination clears the completed flag, so
                        // IsCreateISORunningOrCompleted drops back to false while no build runs.
                        IsCreateISOCompleted = false;
                    }
                }));
            }
        }

        public ICommand SelectAdkPathCommand
        {
            get
            {
                // The dialog runs synchronously; the WinPE depth lookup is then awaited, and the
                // browse button stays disabled until it returns.
                return _selectAdkPathCommand ?? (_selectAdkPathCommand = new DelegateCommand(async () =>
                {
                    var folderDialog = new System.Windows.Forms.FolderBrowserDialog();
                    if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // Setting AdkPath first resets the location info to Default, so the folder
                        // counts as invalid until the lookup below reports a determined location.
                        AdkPath = folderDialog.SelectedPath;
                        IsBrowseAdkButtonEnabled = false;
                        SelectedAdkWinPeLocationInfo = await _jalleroISOBuilder.GetWindowsAdkDepthToWinPe(AdkPath, _operationCancelation.Token);
                        // No error is shown when the token was cancelled, for example after Back,
                        // even if the lookup left the location undetermined.
                        if (!_operationCancelation.IsCancellationRequested && !IsSelectedAdkPathValid)
                        {
                            await _dispatcher.InvokeAsync(new Action(() => ElriVia.Show(null, Resources.BaremetalCreateISOPage_InvalidAdkDirectory, Global.RebrandingHolder.ApplicationCaptionBranded, ElriViaButtons.OK, System.Windows.Forms.MessageBoxIcon.Error, null)));
                        }

                        IsBrowseAdkButtonEnabled = true;
                    }
                }));
            }
        }

        public ICommand CreateISOCommand
        {
            get
            {
                // Uses the same method as the USB command; the flag chooses the target type.
                return _createISOCommand ?? (_createISOCommand = new DelegateCommand(() => CreateISO(false)));
            }
        }

        public ICommand CreateUSBCommand
        {
            get { return _createUSBCommand ?? (_createUSBCommand = new DelegateCommand(() => CreateISO(true) )); }
        }

        public ICommand CancelCreateISOCommand
        {
            get { return _cancelCreateISOCommand ?? (_cancelCreateISOCommand = new DelegateCommand(() =>
            {
                // Sets the cancelling flag first, which turns IsCancelCreateISOEnabled off, then
                // signals the token that was passed to Build.
                IsCreateISOCancelling = true;
                _operationCancelation.Cancel();
            })); }
        }

        public ICommand BackCommand
        {
            get { return _backCommand; }
        }

        public bool CreateISOEnabled
        {
            // Needs a valid ADK (a default install or a determined browsed folder), a non-blank
            // target path, and no build running.
            get { return IsAdkPathValid && !string.IsNullOrWhiteSpace(ISOPath) && !IsCreateISORunning; }
        }

        public bool CreateUSBEnabled
        {
            // Requires a usable ADK and a selected drive, and is false during any build, ISO or USB.
            get { return SelectedRemovableDrive != null && IsAdkPathValid && !IsCreateISORunning; }
        }

        public bool IsCreateISORunning
        {
            get { return _isCreateISORunning; }
            set
            {
                // The running flag gates both start commands, the cancel button and the progress
                // texts, so all of them are notified together.
                _isCreateISORunning = value;
                OnPropertyChanged(() => IsCreateISORunning);
                OnPropertyChanged(() => CreateISOEnabled);
                OnPropertyChanged(() => CreateUSBEnabled);
                OnPropertyChanged(() => IsCancelCreateISOEnabled);
                OnPropertyChanged(() => IsCreateISORunningOrCompleted);
                OnPropertyChanged(() => CreatingISOString);
            }
        }

        public bool IsCreatingFlashDrive
        {
            get { return _isCreatingFlashDrive; }
            set
            {
                _isCreatingFlashDrive = value;
                OnPropertyChanged(() => IsCreatingFlashDrive);
                OnPropertyChanged(() => CreatingISOString);
                OnPropertyChanged(() => ISOPathString);
                OnPropertyChanged(() => ISOContainingFolder);
            }
        }

        public bool IsCreateISOCompleted
        {
            get { return _isCreateISOCompleted; }
            set
            {
                _isCreateISOCompleted = value;
                OnPropertyChanged(() => IsCreateISOCompleted);
                OnPropertyChanged(() => IsCreateISORunningOrCompleted);
            }
        }

        public bool IsCreateISORunningOrCompleted
        {
            get { return IsCreateISORunning || IsCreateISOCompleted; }
        }

        public string CreatingISOString
        {
            get
            {
                return IsCreatingFlashDrive ? Resources.BaremetalCreateISOPage_CreatingBootableFlash : Resources.BaremetalCreateISOPage_CreatingBootableISO;
            }
        }

        public string ISOPathString
        {
            get
            {
                // In file mode this shows the ISO path; in USB mode it shows the selected drive's
                // Description, or empty when no drive is selected.
                return !IsCreatingFlashDrive
                    ? ISOPath
                    : SelectedRemovableDrive == null
                        ? string.Empty
                        : SelectedRemovableDrive.Description;
            }
        }

        public string ISOContainingFolder
        {
            get
            {
                // Feeds explorer's /select switch: the ISO file path in file mode, or the
                // DriveInfo name of the selected drive in USB mode.
                return !IsCreatingFlashDrive
                    ? ISOPath
                    : SelectedRemovableDrive == null
                        ? string.Empty
                        : SelectedRemovableDrive.DriveInfo.Name;
            }
        }

        public bool IsCreateISOCancelling
        {
            get { return _isCreateISOCancelling; }
            set
            {
                _isCreateISOCancelling = value;
                OnPropertyChanged(() => IsCreateISOCancelling);
                OnPropertyChanged(() => IsCancelCreateISOEnabled);
            }
        }

        public bool IsCancelCreateISOEnabled
        {
            // True only while a build runs and no cancel has been requested yet.
            get { return IsCreateISORunning && !IsCreateISOCancelling; }
        }

        public ICommand GoToManualCommand
        {
            get { return _goToManualCommand ?? (_goToManualCommand = new DelegateCommand(() => ProcessHelper.RunProcess(ApplicationSettings.UrlBaremetalRecoveryManual, null) )); }
        }

        public ICommand OpenContaininFolderCommand
        {
            // explorer.exe with /select opens the containing folder with the item highlighted; the
            // path is wrapped in quotes so that spaces in it survive.
            get { return _openContaininFolderCommand ?? (_openContaininFolderCommand = new DelegateCommand(() => ProcessHelper.RunProcess("explorer.exe", "/select, \"" + ISOContainingFolder + "\"") )); }
        }

        public ICommand DownloadADKCommand
        {
            get { return _downloadADKCommand ?? (_downloadADKCommand = new DelegateCommand(() => ProcessHelper.RunProcess(ApplicationSettings.UrlDownloadWindowsADK, null))); }
        }

        public string AdkPath
        {
            get { return _adkPath; }
            set
            {
                _adkPath = value;
                SelectedAdkWinPeLocationInfo = AdkWinPeLocationInfo.Default;
                OnPropertyChanged(() => AdkPath);
                OnPropertyChanged(() => IsAdkPathValid);
                OnPropertyChanged(() => CreateISOEnabled);
                OnPropertyChanged(() => CreateUSBEnabled);
                OnPropertyChanged(() => IsAdkInstalledButNotValid);
            }
        }

        public bool IsAdkInstalledButNotValid
        {
            // True when an ADK is present but neither the default install nor a browsed folder can
            // be used.
            get { return IsAdkInstalled && !IsAdkPathValid; }
        }

        public bool IsAdkPathValid
        {
            get
            {
                // A default install makes the browsed path irrelevant; otherwise the browsed
                // folder must have a determined WinPE location.
                return IsAdkInstalledToDefaultDirectory || IsSelectedAdkPathValid;
            }
        }

        public bool IsSelectedAdkPathValid
        {
            get
            {
                return SelectedAdkWinPeLocationInfo.IsDetermined;
            }
        }
        
        public AdkWinPeLocationInfo SelectedAdkWinPeLocationInfo
        {
            get { return _selectedAdkWinPeLocationInfo; }
            set
            {
                _selectedAdkWinPeLocationInfo = value;
                OnPropertyChanged(() => SelectedAdkWinPeLocationInfo);
                OnPropertyChanged(() => IsSelectedAdkPathValid);
                OnPropertyChanged(() => IsAdkInstalledButNotValid);
                OnPropertyChanged(() => IsAdkPathValid);
                OnPropertyChanged(() => CreateISOEnabled);
                OnPropertyChanged(() => CreateUSBEnabled);
            }
        }

        public bool IsBrowseAdkButtonEnabled
        {
            get { return _isBrowseAdkButtonEnabled; }
            set
            {
                _isBrowseAdkButtonEnabled = value;
                OnPropertyChanged(() => IsBrowseAdkButtonEnabled);
            }
        }

        public bool IsAdkInstalledToDefaultDirectory
        {
            get { return _isAdkInstalledToDefaultDirectory; }
            set
            {
                _isAdkInstalledToDefaultDirectory = value;
                OnPropertyChanged(() => IsAdkInstalledToDefaultDirectory);
                OnPropertyChanged(() => IsAdkPathValid);
                OnPropertyChanged(() => CreateISOEnabled);
                OnPropertyChanged(() => CreateUSBEnabled);
                OnPropertyChanged(() => IsAdkInstalledButNotValid);
            }
        }

        /// <summary>
        /// Plain auto-property with no notification; CreateISO falls back to it when no ADK folder
        /// was browsed.
        /// </summary>
        public string PathToToDefaultDirectory { get; set; }

        public bool IsAdkInstalled
        {
            get { return _isAdkInstalled; }
            set
            {
                _isAdkInstalled = value;
                OnPropertyChanged(() => IsAdkInstalled);
                OnPropertyChanged(() => IsAdkInstalledToDefaultDirectory);
                OnPropertyChanged(() => IsAdkPathValid);
                OnPropertyChanged(() => IsAdkInstalledButNotValid);
            }
        }

        public string ISOPath
        {
            get { return _isoPath; }
            set
            {
                _isoPath = value;
                OnPropertyChanged(() => ISOPath);
                OnPropertyChanged(() => CreateISOEnabled);
                OnPropertyChanged(() => ISOPathString);
                OnPropertyChanged(() => ISOContainingFolder);
            }
        }

        /// <summary>
        /// The commands fire this without awaiting it; the finally block resets the run state
        /// whichever way Build ends.
        /// </summary>
        private async void CreateISO(bool isUsb)
        {
            CreateIsoProgress = 0;
            // A fresh source for each run, so a cancel from an earlier run or from the ADK lookup
            // does not abort this build.
            _operationCancelation = new CancellationTokenSource();
            IsCreateISORunning = true;
            IsCreatingFlashDrive = isUsb;
            try
            {
                string pathToAdk = AdkPath;
                if (!string.IsNullOrWhiteSpace(pathToAdk))
                {
                    // Climbs from the browsed folder up to the ADK root, running
                    // AdkPathNeededDepthToWinPe minus Depth times; for example, with Depth 1 the
                    // test passes at i = 1, 2 and 3 and fails at 4, giving three GetParent calls,
                    // while Depth 4 gives none.
                    for (int i = SelectedAdkWinPeLocationInfo.Depth; i++ < AdkPathNeededDepthToWinPe; )
                    {
                        pathToAdk = Directory.GetParent(pathToAdk).FullName;
                    }
                }
                JalleroISOLocation isoLocation;
                // File mode writes to ISOPath; USB mode targets the selected drive object.
                if (!isUsb)
                {
                    isoLocation = new JalleroISOFile(ISOPath);
                }
                else
                {
                    isoLocation = new JalleroISOFlashDrive(SelectedRemovableDrive);
                }
                

                // A blank browsed path means the default install directory is passed to the
                // builder instead.
                var pathToAdkUsed = string.IsNullOrEmpty(pathToAdk) ? PathToToDefaultDirectory : pathToAdk;
                Log.Debug("IsAdkInstalledToDefaultDirectory: '{0}'; PathToToDefaultDirectory: '{1}', adk: '{2}'", IsAdkInstalledToDefaultDirectory, PathToToDefaultDirectory, pathToAdkUsed);

                // Build receives the current token, so both Cancel and Back reach it.
                await _jalleroISOBuilder.Build(isoLocation, _operationCancelation.Token, pathToAdkUsed);
            }
            finally
            {
                // Success is judged by the last reported progress, not by how Build returned; any
                // run that stops below 100 has its progress reset to 0.
                if (CreateIsoProgress == 100)
                {
                    IsCreateISOCompleted = true;
                }
                else
                {
                    CreateIsoProgress = 0;
                }
                // Cleared after the completion flag is set, which re-enables the start commands
                // and lets drive polling resume.
                IsCreateISORunning = false;
                IsCreateISOCancelling = false;
            }
        }

        /// <summary>
        /// Static logger for this type, used by CreateISO and by the initialization fault handler.
        /// </summary>
        private static readonly Operations.Logger.ILog Log = Context.I.LogManager.GetLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
