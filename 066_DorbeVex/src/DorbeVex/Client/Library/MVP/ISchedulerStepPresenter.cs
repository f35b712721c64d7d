/*
 * Presenter contract for the backup scheduling step. It covers running now or on a TaskTime
 * schedule, optionally while logged off with WindowsCredentials. It also exposes email report and
 * local backup sub-presenters, and retention settings for unchanged and deleted files.
 */
using System;
using DorbeVex.Client.Library.Core.TaskScheduler;
using System.ComponentModel;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.MVP.Core;

namespace DorbeVex.Client.Library.MVP;

public interface ISchedulerStepPresenter : IPresenter, IWizardStepPresenter, IDataErrorInfo, INotifyPropertyChanged, IDisposable
{
	bool RunBackupNow { get; set; }

	bool IgnorePolicy { get; set; }

	bool IsNotIgnorePolicy { get; }

	bool RunScheduledBackup { get; set; }

	bool RunWhenNotLoggedOn { get; set; }

	bool EnableRunWhenNotLoggedOn { get; }

	TaskTimeBase TaskTime { get; set; }

	WindowsCredentials WindowsCredentials { get; set; }

	IEmailReportPresenter EmailReport { get; }

	/// <summary>
	/// Focus notifications for the email text box, called by the view.
	/// </summary>
	void OnEmailTextBoxEntered();

	void OnEmailTextBoxLeave();

	ILocalBackupConfigurationPresenter LocalBackup { get; }

	/// <summary>
	/// Folder selection requests for the local backup, either a local folder or a network folder.
	/// </summary>
	void OnSelectLocalBackupFolderClicked();

	void OnSelectLocalBackupNetFolderClicked();

	/// <summary>
	/// Each retention toggle pairs with an int day count and a read-only enabled flag for that
	/// count. The interface sets no range on the days.
	/// </summary>
	bool FileFolderRemoveUnchangedEnabled { get; set; }

	int RemoveUnchangedAfterDays { get; set; }

	bool RemoveUnchangedAfterDaysEnabled { get; }

	bool FileFolderRemoveDeletedEnabled { get; set; }

	int RemoveDeletedAfterDays { get; set; }

	bool RemoveDeletedAfterDaysEnabled { get; }
}
