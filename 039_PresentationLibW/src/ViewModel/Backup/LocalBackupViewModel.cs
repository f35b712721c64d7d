/*
 * Drives the local backup entry on the home page, either by running a scheduled local-backup task
 * directly or by launching LStorage.exe from the application folder to back up or restore.
 * Commands created in the constructor lead into two process-launching methods. Each hides the
 * parent view, waits for the helper to exit, maps its exit code to a FinishResult and hands that
 * result to the parent's WizardAction. Listing the scheduled tasks builds one menu item per task,
 * with the task as the item's command parameter, and updates the flag that shows more than one
 * task exists. The constructor marks the entry invisible and unavailable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Commands;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.TaskSheduler;
using DorbeVex.Client.Library.UI.OldWizards;
using DorbeVex.Common;

namespace PresentationLibW.ViewModel.Backup
{
    sealed internal class LocalBackupViewModel : BackupBaseViewModel
    {
        /// <summary>
        /// The setup command and the plain backup command both reach
        /// StartLocalBackupExecute(object). Setup passes null, and the plain command passes the
        /// first scheduled local-backup task or null.
        /// </summary>
        public LocalBackupViewModel(GenericHomePageViewModel parentViewModel, Build build)
            : base(parentViewModel, build, default(BackupOption))
        {
            // Setup commands
            RunSetupWizardCommand = new DelegateCommand(StartLocalBackupWizardExecute);
            StartBackupCommandWithParam = new DelegateCommand<object>(StartLocalBackupExecute);
            StartBackupCommand = new DelegateCommand(StartLocalBackupExecute);
            RecoveryWizardCommand = new DelegateCommand<string>(LocalRestoreWizardStart);

            UpdateIsVisible();
        }

        /// <summary>
        /// Sets both flags to false, which leaves the entry hidden and unavailable once
        /// construction finishes.
        /// </summary>
        private void UpdateIsVisible()
        {
            IsVisible = false;
            IsAvailable = false;
        }
        
        /// <summary>
        /// Backs HasMoreThanOneLocalBackupTasks, despite its name.
        /// </summary>
        private bool _hasLocalBackupTasks;
        private bool _isMenuOpened;
        private bool _isMenuVisible;

        /// <summary>
        /// Returns true only when the platform checks report neither Windows 10 nor Windows XP. A
        /// SecurityException from those checks is logged and counts as not enabled.
        /// </summary>
        private bool LocalBackupEnabledOnPlatform()
        {
            try
            {
                return !(PlatformCheck.IsWin10Os() || PlatformCheck.IsWinXp());
            }
            catch (SecurityException e)
            {
                SysLog.Error(e, "Could not check if current platform is Windows 10");
                return false;
            }
        }        

        protected override PageUrlType HistoryPageType
        {
            get { return PageUrlType.LocalBackupHistory; }
        }

        void StartLocalBackupExecute()
        {
            // If no scheduled local-backup task exists, FirstOrDefault yields null and the helper
            // is launched with -backup instead.
            StartLocalBackupExecute(TaskService.GetTasksLocalBackup().FirstOrDefault());
        }

        void LocalRestoreWizardStart(string localBackupFile)
        {
            // The path is wrapped in quotes in the argument, so a path containing spaces reaches
            // the helper as a single argument.
            localBackupFile = localBackupFile ?? string.Empty;

            Process process = null;
            int exitCode = 0;
            try
            {
                process = new Process
                              {
                                  StartInfo =
                                      {
                                          Arguments = String.Format("-restore \"{0}\"", localBackupFile),
                                          FileName =
                                              Path.Combine(ApplicationSettings.ApplicationFolder, "LStorage.exe")
                                      }
                              };

                // The parent view is hidden for as long as the helper process runs.
                ParentViewModel.Visible = Visibility.Hidden;
                process.Start();
                {
                    // Blocks the calling thread until the helper exits, which is the UI thread
                    // when this runs from a bound command.
                    process.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                SysLog.Error(ex);
                // Any failure while creating or starting the process, such as a missing
                // executable, sets code 2, which maps to Failure.
                exitCode = 2;
            }
            finally
            {
                // If the process object could not be created, the wizard is never notified. A
                // failed Start still reports a result, and since ExitCode throws, that result is
                // Failure.
                if (process != null)
                {
                    try
                    {
                        // ExitCode throws if the process never started or has not exited; exitCode
                        // then keeps its earlier value.
                        exitCode = process.ExitCode;
                    }
                    catch (Exception ex)
                    {
                        SysLog.Error(ex);
                    }

                    process.Close();

                    ParentViewModel.WizardAction(GetFinishResultFromExitCode(exitCode));
                }
            }
        }


        void StartLocalBackupExecute(object taskObj)
        {
            // Returns without doing anything while the task menu is open.
            if (IsMenuOpened)
                return;

            // IsMenuOpened is already false at this point, so this assignment only raises its
            // change notification.
            if (!IsMenuVisible)
            {
                IsMenuOpened = false;
            }

            // A Task parameter is run through the Task Scheduler and the method returns at once.
            // On this path the parent view is not hidden and WizardAction is not called.
            Microsoft.Win32.TaskScheduler.Task task = taskObj as Microsoft.Win32.TaskScheduler.Task;

            if (task != null)
            {
                task.Run();
                return;
            }

            Process process = null;

            int exitCode = 0;

            try
            {
                // Uses the same launch, wait and report pattern as the restore path, but passes
                // -backup and no file argument.
                process = new Process
                              {
                                  StartInfo =
                                      {
                                          Arguments = "-backup",
                                          FileName =
                                              Path.Combine(ApplicationSettings.ApplicationFolder,
                                                           "LStorage.exe")
                                      }
                              };

                ParentViewModel.Visible = Visibility.Hidden;
                process.Start();
                process.WaitForExit();
            }
            catch (Exception ex)
            {
                SysLog.Error(ex);
                exitCode = 2;
            }
            finally
            {
                if (process != null)
                {
                    try
                    {
                        // If the process never started, ExitCode throws and the 2 set in the catch
                        // block remains.
                        exitCode = process.ExitCode;
                    }
                    catch (Exception ex)
                    {
                        SysLog.Error(ex);
                    }

                    process.Close();

                    // The finally block still reports a result after an exception, once a Process
                    // object exists. For example, exit code 3 is reported as RestartRequired.
                    ParentViewModel.WizardAction(GetFinishResultFromExitCode(exitCode));
                }
            }
        }

        void StartLocalBackupWizardExecute()
        {
            StartLocalBackupExecute(null);
        }

        /// <summary>
        /// Codes 0 to 3 map to Success, Cancel, Failure and RestartRequired. Any other code, such
        /// as -1 or 5, also yields Success.
        /// </summary>
        static FinishResult GetFinishResultFromExitCode(int exitCode)
        {
            switch (exitCode)
            {
                case 0:
                    return FinishResult.Success;
                case 1:
                    return FinishResult.Cancel;
                case 2:
                    return FinishResult.Failure;
                case 3:
                    return FinishResult.RestartRequired;
            }

            return FinishResult.Success;
        }

        public override bool IsBackupsetAlreadyExist
        {
            get { return false; }
        }

        /// <summary>
        /// Local backups show the not-available text in place of a date.
        /// </summary>
        protected override string GetLastBackupDate()
        {
            return Resources.BackupBaseViewModel_NotAvailable_N_A;
        }

        public override string BackupTypeName
        {
            get { return Resources.GenericHomePageView_LocalBackup_Label_Content; }
        }

        public override BackupTypes BackupTypeKey
        {
            get { return BackupTypes.LocalBackup; }
        }

        public override string BackupButtonToolTip
        {
            get { return Resources.WizardsHome_LocalBackupNow; }
        }

        public override string ConfigureButtonToolTip
        {
            get { return Resources.WizardsHome_LocalBackupSetup; }
        }

        /// <summary>
        /// The list is rebuilt on every read, so each binding evaluation queries the Task Scheduler
        /// again and creates new MenuItem objects.
        /// </summary>
        public IEnumerable<MenuItem> LocalBackupTasks
        {
            get
            {
                // Scheduled tasks are not queried at design time.
                if (Design.Mode)
                    return null;

                var taskMenuItems = new List<MenuItem>();

                foreach (var localBackupTask in TaskService.GetTasksLocalBackup())
                {
                    // Using the task itself as the command parameter lets
                    // StartLocalBackupExecute(object) recognize it and run it directly.
                    var button = new MenuItem
                                     {
                                         Header = localBackupTask.Name,
                                         Command = StartBackupCommandWithParam,
                                         CommandParameter = localBackupTask
                                     };
                    taskMenuItems.Add(button);
                }

                // Set as a side effect of the getter. Two tasks make it true, one or none make it
                // false, and the setter notifies only when the value changes.
                HasMoreThanOneLocalBackupTasks = (taskMenuItems.Count > 1);

                return taskMenuItems;
            }
        }

        public bool HasMoreThanOneLocalBackupTasks
        {
            get { return _hasLocalBackupTasks; }
            set
            {
                if (value != _hasLocalBackupTasks)
                {
                    _hasLocalBackupTasks = value;
                    OnPropertyChanged(() => HasMoreThanOneLocalBackupTasks);
                }
            }
        }

        /// <summary>
        /// Unlike HasMoreThanOneLocalBackupTasks, this setter and IsMenuVisible's notify on every
        /// assignment, even when the value is unchanged.
        /// </summary>
        public bool IsMenuOpened
        {
            get { return _isMenuOpened; }
            set
            {
                _isMenuOpened = value;
                OnPropertyChanged("IsMenuOpened");
            }
        }

        public bool IsMenuVisible
        {
            get { return _isMenuVisible; }
            set
            {
                _isMenuVisible = value;
                OnPropertyChanged("IsMenuVisible");
            }
        }

        public string RestoreLocalButtonToolTip
        {
            get { return Resources.WizardsHome_LocalRecoverDescription; }
        }
    }
}
