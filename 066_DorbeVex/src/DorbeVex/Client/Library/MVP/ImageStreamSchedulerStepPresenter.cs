/*
 * Pairs the presenter and view contracts for a wizard step that schedules image stream backups
 * folder by folder. The presenter holds the schedule, the backup-now choice, optional Windows
 * credentials and an embedded email report presenter, and SetCurrentFolder chooses whose unit is
 * edited. The view lists the folders, returns entered credentials and presets the
 * run-when-not-logged-on option with both its enabled and checked state.
 */
using System.Collections.Generic;
using System.ComponentModel;

using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.TaskScheduler;

namespace DorbeVex.Client.Library.MVP
{
	public interface IImageStreamSchedulerStepPresenter : Core.IPresenter, IWizardStepPresenter, IDataErrorInfo, INotifyPropertyChanged, System.IDisposable
	{
		WindowsCredentials Credentials { get; set; }
		bool HasCredentials { get; }
		bool BackupNow { get; set; }
		TaskTimeBase TaskTime { get; set; }
		IEmailReportPresenter EmailReport { get; }
		void OnEmailTextBoxEntered();
		void OnEmailTextBoxLeave();

		/// <summary>
		/// / Determines if settings for this folder are to be edited now
		/// </summary>
		void SetCurrentFolder(string folder);

		ImageStreamFolderUnit CurrentFolderUnit { get; }
	}

	public interface IImageStreamSchedulerStepView : Core.IView, IWizardStepView, System.IDisposable
	{
		WindowsCredentials GetCredentials();
		bool BackupNow { get; set; }
		TaskTimeBase Task { get; set; }
		bool WithCredentials { get; set; }
		void AddFolders(IEnumerable<string> path);
		void PredefineRunWhenNotLoggedOn(bool enable, bool @checked);
	}
}
