/*
 * Declares the contract that backup view models expose to the UI. It covers Start, setup-wizard,
 * recovery-wizard and remove commands, a settable agent service client, and flags and texts for
 * backup-set existence, running state, visibility and tooltips. Change notification comes from
 * INotifyPropertyChanged.
 */
using System.Windows.Input;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Agent;


namespace PresentationLibW.ViewModel.Backup {
	public enum BackupTypes {
		FileFolderBackup,
		ImageStreamBackup,
		ExchangeBackup,
		MsSqlBackup,
		LocalBackup,
		BaremetalBackup,
	}


	public interface IBackupViewModel : System.ComponentModel.INotifyPropertyChanged {
		ICommand StartBackupCommand { get; }
		ICommand RunSetupWizardCommand { get; }
		ICommand RecoveryWizardCommand { get; }
		ICommand RemoveBackupCommand { get; }
		IAgentServiceClient ServiceClient { get; set; }
		bool IsBackupsetAlreadyExist { get; }
		bool IsBackupRunning { get; }

		void RefreshBackupsetExists();

		bool IsVisible { get; }
		bool IsAvailable { get; }
		bool IsHidden { get; set; }
		string BackupTypeName { get; }
		BackupTypes BackupTypeKey { get; }
		string BackupButtonToolTip { get; }
		string ConfigureButtonToolTip { get; }
	}

	/// <summary>
	/// Removal callback that returns a bool and uses out parameters to say whether a warning arose
	/// and give its details.
	/// </summary>
	internal delegate bool RemoveBackupsetFunc(Account account, out bool isWarning, out string warningDetails);
}
