/*
 * Presenter contract for the Exchange scheduler step. It is bindable, with change notification and
 * per-property errors. It holds the run-now and schedule options, the day intervals and an email
 * report presenter.
 */
using System;
using System.ComponentModel;
using VALSAFEN.Client.Core.AccountManagement.User;
using DorbeVex.Client.Library.MVP.Core;

namespace DorbeVex.Client.Library.MVP
{
	public interface IExchangeSchedulerStepPresenter : IDataErrorInfo, INotifyPropertyChanged, IPresenter, IWizardStepPresenter
	{
		Account Account { get; }

		/// <summary>
		/// Read-only string here, unlike the settable long size on the backup step presenter.
		/// </summary>
		string BackupsetSize { get; }

		bool BackUpNow { get; set; }

		DateTime StartTime { get; set; }

		Int16 IncrementalBackupDaysInterval { get; set; }

		Int16 FullBackupDaysInterval { get; set; }

		bool RunWhenNotLoggedOn { get; set; }

		bool RunScheduled { get; set; }

		IEmailReportPresenter EmailReport { get; }

		void OnEmailTextBoxEntered();

		void OnEmailTextBoxLeave();
	}
}
