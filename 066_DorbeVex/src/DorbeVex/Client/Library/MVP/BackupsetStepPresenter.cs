/*
 * Pairs the presenter and view contracts for the wizard step that picks a backup set. The
 * presenter exposes the account, the computed set size, a calculating flag and a protect manager.
 * The view fills a folder tree for a user, optionally from scanner settings, and shows the
 * size-exceeded and cache-space warnings that take the account and sizes.
 */
using System;
using System.ComponentModel;

using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Backup.SmartScanner;


namespace DorbeVex.Client.Library.MVP
{
	public interface IBackupsetStepPresenter : Core.IPresenter, IWizardStepPresenter, IDataErrorInfo, INotifyPropertyChanged, IDisposable
	{
		VALSAFEN.Client.Core.AccountManagement.User.Account Account { get; }
		bool IsCalculating { get; set; }
		long BackupsetSize { get; set; }
		IProtectManager ProtectManager { get; set; }
	}

	public interface IBackupsetStepView : Core.IView, IWizardStepView, IDisposable
	{
		void FillTree(string userName, SmartScannerSettings scannerSettings = null);
		void ShowDialogSizeExceeded(VALSAFEN.Client.Core.AccountManagement.User.Account account, long backupsetSize, long existingSize);
		void ShowCacheSpaceWarning(VALSAFEN.Client.Core.AccountManagement.User.Account acc, long backupsetSize);
		bool ShowAjaxProgress { get; set; }
	}
}
