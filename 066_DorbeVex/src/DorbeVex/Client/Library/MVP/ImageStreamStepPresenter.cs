/*
 * Pairs the presenter and view contracts for the wizard step that chooses image stream folders and
 * their retention. The presenter adds and removes local paths and network connections, can check
 * whether a path or connection is already present, and holds the retention options along with the
 * current folder's unit. The view mirrors each added or removed path, with its size, opens dialogs
 * for a new connection or folder, and shows messages and a wait box. The presenter can also list
 * connections keyed by their roots and close all of them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using VALSAFEN.Client.Core.Engines.Backup;

using DorbeVex.Client.Library.Core;

namespace DorbeVex.Client.Library.MVP
{
	public interface IImageStreamStepPresenter : Core.IPresenter, IWizardStepPresenter, IDataErrorInfo, INotifyPropertyChanged, System.IDisposable
	{
		void Add(string path, NetworkConnection connection = null);
		void Add(NetworkConnection networkConnection);
		void AddNetworkConnection(NetworkConnection networkConnection);
		bool ContainsNetworkConnection(NetworkConnection networkConnection);
		bool ContainsPath(string path);
		void Remove(string path);
		void NewNetworkConnection();
		void NewFolder();

		int RetentionDays { get; set; }
		bool IsReplicate { get; set; }
		bool IsForeverSave { get; set; }
		bool IsTimeLimitedBackup { get; set; }
		bool RetentionDaysEnabled { get; }
		bool FolderOptionsEnabled { get; }

		/// <summary>
		/// / Determines if settings for this folder are to be edited now
		/// </summary>
		void SetCurrentFolder(string folder);

		ImageStreamFolderUnit CurrentFolderUnit { get; }
		IDictionary<string, NetworkConnection> GetNetConnectionDictByRoots();
		void CloseAllConnections();
	}

	public interface IImageStreamStepView : Core.IView, IWizardStepView, System.IDisposable
	{
		void TooMuchDataToBackUp(VALSAFEN.Client.Core.AccountManagement.User.Account account, long backupsetSize, long existingSize);
		void AddPath(string path, long size);
		void RemovePath(string path);
		void CleanupFolders();
		/// <summary>
		/// Receives a user name and an array of connection names.
		/// </summary>
		void OpenDialogForNewNetworkConnection(string username, string[] connections);
		void OpenDialogForNewFolder(string lastOpenedPath);
		void Info(string message);
		void Warn(string message);
		void Error(string message);
		void Waitbox(string message);
	}
}
