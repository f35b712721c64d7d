/*
 * Presenter contract for scheduling a server backup: start time, run now, run on schedule, run
 * while logged off, and an email report. Here BackupsetSize is a string for display, unlike the
 * long used elsewhere.
 */
using System;
using System.ComponentModel;
using VALSAFEN.Client.Core.AccountManagement.User;
using DorbeVex.Client.Library.MVP.Core;

namespace DorbeVex.Client.Library.MVP;

public interface IServerSchedulerStepPresenter : IPresenter, IWizardStepPresenter, IDataErrorInfo, INotifyPropertyChanged, IDisposable
{
	Account Account { get; }

	string BackupsetSize { get; }

	bool BackUpNow { get; set; }

	DateTime StartTime { get; set; }

	/// <summary>
	/// The day intervals are short, so they top out at 32767.
	/// </summary>
	short IncrementalBackupDaysInterval { get; set; }

	short FullBackupDaysInterval { get; set; }

	bool RunWhenNotLoggedOn { get; set; }

	bool RunScheduled { get; set; }

	IEmailReportPresenter EmailReport { get; }

	void OnEmailTextBoxEntered();

	void OnEmailTextBoxLeave();
}
