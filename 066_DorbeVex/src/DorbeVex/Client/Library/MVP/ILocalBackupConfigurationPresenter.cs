/*
 * Presenter contract for local backup settings: the view toggles local backup, edits or picks a
 * local or network destination folder, checks validity and calls Save.
 */
using System;
using System.ComponentModel;


namespace DorbeVex.Client.Library.MVP
{
	public interface ILocalBackupConfigurationPresenter : Core.IPresenter, IDataErrorInfo, INotifyPropertyChanged, System.IDisposable
	{
		bool LocalBackupEnabled { get; }
		bool IsLocalBackupOn { get; set; }
		string LocalBackupDestinationFolder { get; set; }
		bool CanEditLocalBackupFolder { get; }

		bool IsValid { get; }
		void Save();
		void OnSelectFolderClicked();
		/// <summary>
		/// The login is optional and defaults to null.
		/// </summary>
		void OnSelectNetFolderClicked(string defaultLogin = null);
	}
}
