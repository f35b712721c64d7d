/*
 * Drives the external LStorage.exe program for local backups. Start runs the first local backup
 * scheduled task, or, when there is none, launches LStorage with -backup; recovery launches it
 * with -restore and a file path. While the program runs, the parent view is hidden and the call
 * blocks. The program's exit code is mapped to a wizard finish result that is handed to the
 * parent. No backupset is ever reported as existing, and the last date always reads N/A.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Win32.TaskScheduler;
using VALSAFEN.Client.Core.AppServices;
using VALSAFEN.Client.Core.Domain;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.TaskSheduler;
using DorbeVex.Common;
using Task = Microsoft.Win32.TaskScheduler.Task;
using TaskService = DorbeVex.Client.Library.Core.TaskSheduler.TaskService;

namespace PresentationLibW.ViewModel
{
    internal sealed class LocalBackupViewModel : BackupBaseViewModel
    {
        public LocalBackupViewModel(GenericHomePageViewModel parentViewModel, Build build)
            : base(parentViewModel, build, BackupOption.Local)
        {
            RunSetupWizardCommand = new DelegateCommand(StartLocalBackupWizardExecute);
            StartBackupCommandWithParam = new DelegateCommand<object>(StartLocalBackupExecute);
            StartBackupCommand = new DelegateCommand(this.StartLocalBackupExecute);
            RecoveryWizardCommand = new DelegateCommand<string>(LocalRestoreWizardStart);
        }

        private void StartLocalBackupExecute()
        {
            // With no local backup task, FirstOrDefault gives null, which falls through to
            // launching LStorage with -backup.
            this.StartLocalBackupExecute(TaskService.GetTasksLocalBackup().FirstOrDefault());
        }

        public override DelegateCommand RunSetupWizardCommand { get; set; }

        public override DelegateCommand<object> StartBackupCommandWithParam { get; set; }

        private void LocalRestoreWizardStart(string localBackupFile)
        {
            // Null becomes empty and quotes are removed, so the path can be wrapped in exactly one
            // pair of quotes in the -restore argument.
            localBackupFile = (localBackupFile ?? string.Empty).Replace("\"", string.Empty);
            Process clientProcess = null;
            int exitCode = 0;
            try
            {
                clientProcess = new Process
                    {
                        StartInfo =
                            {
                                Arguments = string.Format("-restore \"{0}\"", localBackupFile),
                                FileName = Path.Combine(ApplicationSettings.ApplicationFolder, "LStorage.exe")
                            }
                    };
                this.parentViewModel.Visible = System.Windows.Visibility.Hidden;
                clientProcess.Start();
                // Blocks the calling thread until LStorage exits.
                clientProcess.WaitForExit();
            }
            catch (Exception exception)
            {
                SysLog.Error(exception);
            }
            finally
            {
                // The process is null only when the Process object could not be created; in that
                // case no finish result is sent.
                if (clientProcess != null)
                {
                    try
                    {
                        // If reading the exit code fails, for example because the process never
                        // started, exitCode stays 0 and maps to Cancel.
                        exitCode = clientProcess.ExitCode;
                    }
                    catch (Exception exception)
                    {
                        SysLog.Error(exception);
                    }
                    clientProcess.Close();

                    // Sent even after a failed start, so the parent always gets a result once a
                    // Process object existed.
                    parentViewModel.WizardAction(GetFinishResultFromExitCode(exitCode));
                }
            }
        }

        private void StartLocalBackupExecute(object taskObj)
        {
            // The command parameter may be any object; only a scheduled Task is run directly,
            // without hiding the view or waiting.
            var task = taskObj as Task;
            if (task != null)
            {
                task.Run();
            }
            else
            {

                Process clientProcess = null;
                int exitCode = 0;
                try
                {
                    clientProcess = new Process
                        {
                            StartInfo =
                                {
                                    Arguments = "-backup",
                                    FileName = Path.Combine(ApplicationSettings.ApplicationFolder, "LStorage.exe")
                                }
                        };
                    this.parentViewModel.Visible = System.Windows.Visibility.Hidden;
                    clientProcess.Start();
                    clientProcess.WaitForExit();
                }
                catch (Exception exception)
                {
                    SysLog.Error(exception);
                }
                finally
                {
                    if (clientProcess != null)
                    {
                        try
                        {
                            exitCode = clientProcess.ExitCode;
                        }
                        catch (Exception exception)
                        {
                            SysLog.Error(exception);
                        }
                        clientProcess.Close();
                        parentViewModel.WizardAction(GetFinishResultFromExitCode(exitCode));
                    }
                }
            }
        }

        private void StartLocalBackupWizardExecute()
        {
            // The setup command passes null, so it always launches LStorage with -backup rather
            // than a scheduled task.
            this.StartLocalBackupExecute(null);
        }

        private static DorbeVex.Client.Library.UI.OldWizards.FinishResult GetFinishResultFromExitCode(int exitCode)
        {
            // Codes 0 to 3 map to Cancel, Finished, Back and Remove; any other code, negatives
            // included, is treated as Cancel.
            switch (exitCode)
            {
                case 0:
                    return DorbeVex.Client.Library.UI.OldWizards.FinishResult.Cancel;
                case 1:
                    return DorbeVex.Client.Library.UI.OldWizards.FinishResult.Finished;
                case 2:
                    return DorbeVex.Client.Library.UI.OldWizards.FinishResult.Back;
                case 3:
                    return DorbeVex.Client.Library.UI.OldWizards.FinishResult.Remove;
                default:
                    return DorbeVex.Client.Library.UI.OldWizards.FinishResult.Cancel;
            }
        }

        public override bool IsBackupsetAlreadyExist
        {
            get
            {
                return false;
            }
        }

        protected override string GetLastBackupDate()
        {
            return Resources.BackupBaseViewModel_NotAvailable_N_A;
        }
    }
}
