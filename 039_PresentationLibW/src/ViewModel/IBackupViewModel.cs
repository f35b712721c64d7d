/*
 * Declares the Prism commands and read-only backup state a backup view model exposes, plus a
 * delegate for removing an account's backup set that returns a bool and reports any warning
 * through out parameters.
 */
using Microsoft.Practices.Prism.Commands;
using System.Windows;

namespace PresentationLibW.ViewModel
{
    public interface IBackupViewModel
    {
        DelegateCommand StartBackupCommand { get; set; }
        /// <summary>
        /// Takes an untyped command parameter, unlike the parameterless StartBackupCommand above.
        /// </summary>
        DelegateCommand<object> StartBackupCommandWithParam { get; set; }
        DelegateCommand RunSetupWizardCommand { get; set; }
        DelegateCommand<string> RecoveryWizardCommand { get; set; }
        DelegateCommand RemoveBackupCommand { get; set; }

        string LastBackupDate { get; }
        string BackupSchedule { get; set; }
        string LastBackupDuration { get; }
        bool IsBackupsetAlreadyExist { get; }

        bool IsBackupRunning { get; }

        void RefreshBackupsetExists();
    }

    delegate bool RemoveBackupsetFunc(DorbeVex.Client.Library.Core.User.Account account, out bool isWarning, out string warningDetails);
}
