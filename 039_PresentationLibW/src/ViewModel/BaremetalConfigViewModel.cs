/*
 * Edits the bare-metal backup settings kept on the server: which fixed drives to image, where to
 * write the images, retention, the cloud and consolidation flags, and the full and incremental
 * schedules. The constructor starts an asynchronous load that fetches the settings on a background
 * task and copies them into the bindable properties, the drive list and the two scheduler view
 * models. Selecting drives updates SourceVolumes through a PropertyChanged handler on each drive
 * item. Apply turns on IsOnSaving, which lets the IDataErrorInfo indexer report errors. It then
 * builds a settings object from the current state, sends it to the server and registers the
 * scheduled tasks, in that order. Cancel returns to the home page without saving.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Security;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Alphaleonis.Win32.Filesystem;
using Microsoft.Practices.Prism.Commands;
using Operations;
using PresentationLibW.ViewModel;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.AccountManagement;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Schedule;
using VALSAFEN.Client.Core.Web.Impl;
using VALSAFEN.Contracts.Pelnotia.DataContracts.BareMetal.Business;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using VALSAFEN.SharedEverywhere;
using VALSAFEN.UI.Shared.Infrastructure;
using VALSAFEN.UI.Shared.Tools;
using VALSAFEN.UI.Shared.ViewModel;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.TaskScheduler;
using DorbeVex.Client.Library.UI;
using ICommand = System.Windows.Input.ICommand;

// ReSharper disable once CheckNamespace
namespace PresentationLibW.ViewModel
{
    public class BaremetalConfigViewModel : ViewModelBase, IDataErrorInfo
    {
        #region Fields
        
        /// <summary>
        /// The collection instance is never replaced, only cleared and refilled, so anything bound
        /// to DiskDrives keeps the same list.
        /// </summary>
        private readonly ObservableCollection<DriveInfoViewModel> _diskDrives = new ObservableCollection<DriveInfoViewModel>();
        private readonly SchedulerViewModel _fullBackupViewModel;
        private readonly SchedulerViewModel _incrementalBackupViewModel;
        private DelegateCommand _applyCommand;
        private DelegateCommand _cancelCommand;
        private bool _isBusy;
        private bool _isOnSaving;
        private bool _retainBackups;
        private bool _skipUploadToCloud;
        private bool _autoConsolidateIncrementals;
        private int _retainDays;
        /// <summary>
        /// Holds the last RetainDays value while RetainBackups is off, so switching retention back
        /// on restores it.
        /// </summary>
        private int _retainDaysCache;
        private DelegateCommand _selectNetworkFolderCommand;
        private ICommand _selectTargetPathCommand;
        private string _sourceVolumes;
        private string _targetPath;
        private string _userName;
        private SecureString _userPassword;

        #endregion //Fields

        #region  Constructors

        /// <summary>
        /// RefreshSettings is not awaited, so the constructor returns once the load reaches its
        /// first await, and the properties fill in afterwards.
        /// </summary>
        public BaremetalConfigViewModel(GenericHomePageViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;

            _fullBackupViewModel = new SchedulerViewModel
            {
                SchedulerFrequencyCaption = Properties.Resources.BaremetalConfigViewModel_FullBackupSchedule_Caption,
                ShowEndTime = false,
                ShowMonthsSelector = true
            };

            _incrementalBackupViewModel = new SchedulerViewModel
            {
                SchedulerFrequencyCaption = Properties.Resources.BaremetalConfigViewModel_IncrementalBackupSchedule_Caption,
                ShowEndTime = false,
                ShowMonthsSelector = true
            };

            RefreshSettings();
        }

        #endregion //Constructors

        #region  Interface Implementations

        #region IDataErrorInfo Members

        public string this[string columnName]
        {
            get
            {
                // Each read overwrites Error, so Error always holds the result for the last column
                // validated; ValidateBeforeSave depends on this.
                Error = ValidateProperty(columnName);
                return Error;
            }
        }

        #endregion

        #endregion //Interface Implementations

        #region  Properties

        public GenericHomePageViewModel ParentViewModel { get; }

        public SchedulerViewModel FullBackupViewModel
        {
            get { return _fullBackupViewModel; }
        }

        public SchedulerViewModel IncrementalBackupViewModel
        {
            get { return _incrementalBackupViewModel; }
        }

        public string SourceVolumes
        {
            get { return _sourceVolumes; }
            set
            {
                if (value == _sourceVolumes)
                    return;

                _sourceVolumes = value;
                OnPropertyChanged("SourceVolumes");
            }
        }

        public string TargetPath
        {
            get { return _targetPath; }
            set
            {
                if (value == _targetPath)
                    return;

                _targetPath = value;
                OnPropertyChanged("TargetPath");
            }
        }

        public string UserName
        {
            get { return _userName; }
            set
            {
                if (value == _userName)
                    return;

                _userName = value;
                OnPropertyChanged("UserName");
            }
        }

        public SecureString UserPassword
        {
            get { return _userPassword; }
            set
            {
                // Returns early only when both values are non-null and have the same plain text;
                // setting null over null still raises a notification.
                if (value != null && _userPassword != null && Equals(value.ToInsecureString(), _userPassword.ToInsecureString()))
                    return;

                _userPassword = value;
                OnPropertyChanged("UserPassword");
            }
        }

        public bool RetainBackups
        {
            get { return _retainBackups; }
            set
            {
                if (value == _retainBackups)
                    return;

                _retainBackups = value;
                // Example: with RetainDays at 30, turning retention off caches 30 and sets
                // RetainDays to 0; turning it back on sets RetainDays to 30 again.
                if (!value)
                {
                    _retainDaysCache = _retainDays;
                    RetainDays = 0;
                }
                else
                {
                    RetainDays = _retainDaysCache;
                }

                OnPropertyChanged("RetainBackups");
                OnPropertyChanged(() => RetainDays);
            }
        }

        public bool SkipUploadToCloud
        {
            get { return _skipUploadToCloud; }
            set
            {
                if (value == _skipUploadToCloud)
                    return;

                _skipUploadToCloud = value;
                OnPropertyChanged("SkipUploadToCloud");
            }
        }

        public bool AutoConsolidateIncrementals
        {
            get { return _autoConsolidateIncrementals; }
            set
            {
                if (value == _autoConsolidateIncrementals)
                    return;

                _autoConsolidateIncrementals = value;
                OnPropertyChanged("AutoConsolidateIncrementals");
            }
        }
        
        /// <summary>
        /// Always collapsed, so the consolidation option is never shown by this property.
        /// </summary>
        public Visibility AutoConsolidateIncrementalsVisible
        {
            get { return Visibility.Collapsed; }
        }

        public int RetainDays
        {
            get { return _retainDays; }
            set
            {
                if (value == _retainDays)
                    return;

                _retainDays = value;
                OnPropertyChanged("RetainDays");
            }
        }

        public ObservableCollection<DriveInfoViewModel> DiskDrives
        {
            get { return _diskDrives; }
        }

        public ICommand SelectTargetPathCommand
        {
            get
            {
                return _selectTargetPathCommand ?? (_selectTargetPathCommand = new DelegateCommand(() =>
                {
                    var folderBrowser = new VistaFolderBrowserDialog { SelectedPath = TargetPath };
                    // The owner is the single active window, or null if no window is active.
                    var theWindow = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
                    bool? result = folderBrowser.ShowDialog(theWindow);
                    if (result == true)
                    {
                        var driveInfo = new DriveInfo(Path.GetPathRoot(folderBrowser.SelectedPath));
                        // Network drives are rejected here; network targets go through
                        // SelectNetworkFolderCommand, which also collects credentials.
                        if (driveInfo.DriveType == System.IO.DriveType.Network)
                        {
                            ElriVia.Show(null, Properties.Resources.BaremetalConfigViewModel_NetworkPathNotSupported, Properties.Resources.BaremetalConfigViewModel_NetworkPathNotSupported_Caption, ElriViaButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                            return;
                        }

                        TargetPath = folderBrowser.SelectedPath;
                        // A local folder needs no credentials, so any login kept from an earlier
                        // network target is cleared.
                        UserName = null;
                        UserPassword = null;
                    }
                }));
            }
        }

        public ICommand ApplyCommand
        {
            get
            {
                return _applyCommand ?? (_applyCommand = new DelegateCommand(async () =>
                {
                    // Navigates home only when the save succeeded; on failure the page stays open
                    // with the edits intact.
                    if (await SaveSettings())
                    {
                        ParentViewModel.GoToHomePage();
                    }
                }));
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return _cancelCommand ?? (_cancelCommand = new DelegateCommand(() =>
                {
                    // Leaves without saving, so edits made on this page are not sent to the
                    // server.
                    ParentViewModel.GoToHomePage();
                }));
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
            }
        }

        public ICommand SelectNetworkFolderCommand
        {
            get
            {
                return _selectNetworkFolderCommand ?? (_selectNetworkFolderCommand = new DelegateCommand(SelectNetworkLocation));
            }
        }

        /// <summary>
        /// While true, ValidateProperty returns real errors; the rest of the time every column
        /// reads as valid, so errors do not show during editing.
        /// </summary>
        public bool IsOnSaving
        {
            get { return _isOnSaving; }
            set
            {
                if (value == _isOnSaving)
                    return;

                _isOnSaving = value;
                OnPropertyChanged("IsOnSaving");
            }
        }

        /// <summary>
        /// Returns an error text for SourceVolumes, TargetPath and RetainDays when saving, and null
        /// for every other column.
        /// </summary>
        private string ValidateProperty(string columnName)
        {
            if (!IsOnSaving)
            {
                return null;
            }

            switch (columnName)
            {
                case "SourceVolumes":
                    return string.IsNullOrEmpty(SourceVolumes) ?
                        Properties.Resources.BaremetalConfigViewModel_NoSourceVolumes_Error : null;
                case "TargetPath":
                    if (string.IsNullOrEmpty(TargetPath))
                        return Properties.Resources.BaremetalConfigViewModel_NoTargetPath_Error;
                    if (string.IsNullOrEmpty(SourceVolumes))
                        return null;
                    // The part before the first volume separator is taken as the drive letter. For
                    // "D:\Backups" this is "D", and with SourceVolumes "C; D" the target is
                    // rejected. A UNC path has no separator, so the whole path is compared
                    // instead.
                    var targetPathVolume = TargetPath.Split(new[] {System.IO.Path.VolumeSeparatorChar})[0];
                    return SourceVolumes.Contains(targetPathVolume) ?
                        Properties.Resources.BaremetalConfigViewModel_TargetPathIsOnSourceVolume_Error : null;
                case "RetainDays":
                    // Retention switched on with zero days is an error. This happens when
                    // retention was off at load, because the cache then still holds 0 when it is
                    // re-enabled.
                    return RetainBackups && RetainDays == 0 ?
                        Properties.Resources.BaremetalConfigViewModel_NoRetentPeriod_Error : null;
                default:
                    return null;
            }
        }

        #region IDataErrorInfo members

        public string Error { get; set; }

        #endregion //IDataErrorInfo members

        /// <summary>
        /// for backward compatibility only
        /// </summary>
        public Visibility RetainBackupsVisible
        {
            get { return Visibility.Collapsed; }   // keep original dialog box look and feel
        }
        /// <summary>
        /// for backward compatibility only
        /// </summary>
        public Visibility DoNotUploadToTheCloudVisible
        {
            get { return Visibility.Collapsed; }    // keep original dialog box look and feel
        }

        #endregion //Properties

        #region  Methods


        private void SelectNetworkLocation()
        {
            var currentPath = TargetPath;
            var userName = UserName;
            SecureString userPassword = UserPassword;
            // The network dialog takes the password as plain text, so the secure string is
            // converted before the dialog opens.
            var userPasswordUnsecure = userPassword == null ? null : userPassword.ToInsecureString();
            using (var dlg = new FrmNetworkConnection(currentPath, userName, userPasswordUnsecure))
            {
                dlg.Icon = ImageResource.ApplicationIcon;
                if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;

                // A network choice replaces the path and both credentials. A local choice replaces
                // only the path and keeps the old credentials.
                if (dlg.IsNetworkLocation)
                {
                    TargetPath = dlg.NetworkConnection.RemoteName;
                    UserName = dlg.NetworkConnection.Login;
                    UserPassword = String.IsNullOrEmpty(dlg.NetworkConnection.Password) ? null : dlg.NetworkConnection.Password.ToSecureString();
                }
                else
                {
                    TargetPath = dlg.SelectedPath;
                }

            }
        }

        /// <summary>
        /// Rebuilds the list from the fixed drives present now, ordered by name, keeping the
        /// selection of any drive that was already listed.
        /// </summary>
        private void RefreshDiskDrives()
        {
            IOrderedEnumerable<System.IO.DriveInfo> drives = System.IO.DriveInfo.GetDrives()
                .Where(item => item.DriveType == System.IO.DriveType.Fixed).OrderBy(item => item.Name);
            // Saves the selection state by drive name before the list is cleared, so it can be
            // reapplied to the new items.
            var prevStates = _diskDrives.ToDictionary(item => item.Info.Name, item => item.IsSelected);

            // Handlers are detached first so the discarded items can no longer rewrite
            // SourceVolumes.
            foreach (DriveInfoViewModel driveInfo in _diskDrives)
                driveInfo.PropertyChanged -= driveInfo_PropertyChanged;
            _diskDrives.Clear();
 
            foreach (var drive in drives)
            {
                DriveInfoViewModel driveInfoViewModel = new DriveInfoViewModel(drive);
                // The handler is attached before IsSelected is restored, so restoring a selection
                // also rebuilds SourceVolumes.
                driveInfoViewModel.PropertyChanged += driveInfo_PropertyChanged;

                bool isSelected;
                if (prevStates.TryGetValue(drive.Name, out isSelected) && isSelected)
                    driveInfoViewModel.IsSelected = true;

                _diskDrives.Add(driveInfoViewModel);
            }
        }

        private void driveInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsSelected")
                return;

            var selectedDrives = _diskDrives.Where(item => item.IsSelected).OrderBy(item => item.Info.Name);
            // Uses the first character of each selected drive name. For example, selecting C:\ and
            // E:\ gives "C; E".
            SourceVolumes = String.Join("; ", selectedDrives.Select(item => item.Info.Name[0]));
        }

        /// <summary>
        /// Loads the settings, rebuilds the drive list and then overwrites every edited property.
        /// IsBusy is reset in finally even if loading throws.
        /// </summary>
        private async Task RefreshSettings()
        {
            try
            {
                IsBusy = true;
                BareMetalSettings bareMetalSettings = await LoadOrCreateSettings();

                RefreshDiskDrives();
                // Each drive whose letter matches a saved volume, ignoring case, is selected and
                // the others are cleared. Through the drive handler, every assignment recomputes
                // SourceVolumes.
                if (bareMetalSettings.SourceVolumes.AnySafe())
                {
                    foreach (DriveInfoViewModel driveInfo in _diskDrives) 
                    {
                        var driveName = driveInfo.Info.Name;
                        driveInfo.IsSelected = bareMetalSettings.SourceVolumes.Any(item => 
                            string.Compare(item.ToString(), driveName[0].ToString(), StringComparison.OrdinalIgnoreCase) == 0);
                    }
                }

                TargetPath = bareMetalSettings.DestinationPath;
                // RetainBackups is set before RetainDays so that the restore from the cache inside
                // its setter is then overwritten by the saved day count. For example, a stored 90
                // gives RetainBackups true and RetainDays 90.
                RetainBackups = bareMetalSettings.DeleteVersionsOlderThanDays != null;
                RetainDays = bareMetalSettings.DeleteVersionsOlderThanDays ?? 0;
                SkipUploadToCloud = bareMetalSettings.SkipUploadToCloud;
                AutoConsolidateIncrementals = bareMetalSettings.AutoConsolidateIncrementals;

                // Without a saved schedule, the full backup defaults to a monthly trigger on day 1
                // of every month.
                var fullBackupTask = bareMetalSettings.FullBackupSchedule != null
                    ? TaskTimeBase.CreateTaskTime(bareMetalSettings.FullBackupSchedule) :
                    TaskTimeBase.CreateTaskTime(new Microsoft.Win32.TaskScheduler.MonthlyTrigger(1, Microsoft.Win32.TaskScheduler.MonthsOfTheYear.AllMonths), null);
                // Without a saved schedule, the incremental backup defaults to a daily trigger
                // every 1 day.
                var incrementalBackupTask = bareMetalSettings.IncrementalBackupSchedule != null
                    ? TaskTimeBase.CreateTaskTime(bareMetalSettings.IncrementalBackupSchedule) :
                    TaskTimeBase.CreateTaskTime(new Microsoft.Win32.TaskScheduler.DailyTrigger(1), null);

                _fullBackupViewModel.Task = fullBackupTask;
                _incrementalBackupViewModel.Task = incrementalBackupTask;

                UserName = bareMetalSettings.DestinationPathUserName;
                // The stored password is decrypted and kept only as a SecureString in the view
                // model.
                UserPassword = StringEncryption.Decrypt(bareMetalSettings.DestinationPathPasswordEncrypted, null).ToSecureString();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task<BareMetalSettings> LoadOrCreateSettings()
        {
            Account account = Global.Account;

            // The server call runs on a pool thread so the UI thread is not blocked. It is given
            // callbacks for the account's auth token and for refreshing the account.
            var result = await Task.Factory.StartNew(() =>
            {
                return new InfiniscaleServer(account.Credentials, null)
                          .GetBareMetalSettings(() => account.AuthToken, () => account.RefreshInformation(false));
            });

            // When the server returns no settings, a new object is used with 90-day retention and
            // every other value left at its default.
            if (result == null)
            {
                result = new BareMetalSettings
                {
                    DeleteVersionsOlderThanDays = 90
                };
            }

            // The start and end times of each schedule that is present are passed through
            // ToUnspecified before they reach the scheduler view models.
            if (result.FullBackupSchedule != null)
            {
                result.FullBackupSchedule.StartTime = result.FullBackupSchedule.StartTime.ToUnspecified();
                result.FullBackupSchedule.EndTime = result.FullBackupSchedule.EndTime.ToUnspecified(); 
            }

            // The early return skips only the incremental time conversion when no incremental
            // schedule exists.
            if (result.IncrementalBackupSchedule == null)
                return result;

            result.IncrementalBackupSchedule.StartTime = result.IncrementalBackupSchedule.StartTime.ToUnspecified();
            result.IncrementalBackupSchedule.EndTime = result.IncrementalBackupSchedule.EndTime.ToUnspecified();

            return result;
        }

        /// <summary>
        /// Snapshots the current view-model state into a settings object; it is used both for the
        /// server upload and for creating the scheduled tasks.
        /// </summary>
        private BareMetalSettings GetBaremetalSettings()
        {
            using (this.Operation())
            {
                // Volumes are stored as drive letters, retention becomes null when switched off,
                // and the password is encrypted only when one is set.
                var result = new BareMetalSettings
                {
                    SourceVolumes = _diskDrives.Where(item => item.IsSelected).Select(item => item.Info.Name[0]).ToList(),
                    DeleteVersionsOlderThanDays = RetainBackups ? RetainDays : (int?)null,
                    DestinationPath = TargetPath,
                    FullBackupSchedule = _fullBackupViewModel.Task.ToBackupSchedule(),
                    IncrementalBackupSchedule = _incrementalBackupViewModel.Task.ToBackupSchedule(),
                    DestinationPathUserName = UserName,
                    SkipUploadToCloud = SkipUploadToCloud,
                    AutoConsolidateIncrementals = AutoConsolidateIncrementals,
                    DestinationPathPasswordEncrypted = UserPassword == null ? null : StringEncryption.Encrypt(UserPassword.ToInsecureString(), null),
                };
                return result;
            }
        }

        private async Task<bool> SaveSettings()
        {
            using (this.Operation())
            {
                Account account = Global.Account;
                try
                {
                    IsBusy = true;
                    // Turning this on before validation makes the indexer return real errors for
                    // the notifications raised in ValidateBeforeSave.
                    IsOnSaving = true;
                    string validationResult = ValidateBeforeSave();
                    // A validation failure is thrown so it reaches the same catch as a server
                    // failure; both are logged and end as false.
                    if (!String.IsNullOrEmpty(validationResult))
                        throw new Exception(validationResult);

                    BareMetalSettings bareMetalSettings = GetBaremetalSettings();
                    // The settings are sent to the server before the local tasks are created, so a
                    // failed upload leaves the scheduled tasks unchanged.
                    await Task.Factory.StartNew(() =>
                    {
                        new InfiniscaleServer(account.Credentials, null)
                            .SetBareMetalSettings(bareMetalSettings, () => account.AuthToken, () => account.RefreshInformation(false));
                    });
                    CreateScheduledTasks(bareMetalSettings);

                    return true;
                }
                catch (Exception ex)
                {
                    // The error is only logged, and the caller sees false.
                    SysLog.Error(ex);
                    return false;
                }
                finally
                {
                    // Resetting IsOnSaving returns every column to valid on its next read.
                    IsBusy = false;
                    IsOnSaving = false;
                }
            }
        }

        /// <summary>
        /// Rebuilds task times from the schedules just saved and registers the full and incremental
        /// backups under the account login.
        /// </summary>
        private void CreateScheduledTasks(BareMetalSettings bareMetalSettings)
        {
            using (this.Operation())
            {
                Account account = Global.Account;

                // The task identity is built from null credentials.
                var ident = ScheduledTaskIdentity.FromCredentials(null);
                var fullBackupSchedule = TaskTimeBase.CreateTaskTime(bareMetalSettings.FullBackupSchedule);
                var incrBackupSchedule = TaskTimeBase.CreateTaskTime(bareMetalSettings.IncrementalBackupSchedule);
                BackupScheduler.ScheduleBaremetalBackup(account.Login, fullBackupSchedule, incrBackupSchedule, ident);
            }
        }

        /// <summary>
        /// Raises a change notification for every public property and returns the first non-null
        /// Error. Within this class Error is written only by the indexer, so this check sees a
        /// result only if a listener reads the indexer in response to the notification.
        /// </summary>
        private string ValidateBeforeSave()
        {
            PropertyInfo[] propertyInfos = GetType().GetProperties();
            foreach (PropertyInfo info in propertyInfos)
            {
                OnPropertyChanged(info.Name);
                if (Error != null)
                    return Error;
            }

            // An empty string means no property reported an error, and SaveSettings treats it as a
            // pass.
            return string.Empty;
        }
        #endregion //Methods

    }
}
