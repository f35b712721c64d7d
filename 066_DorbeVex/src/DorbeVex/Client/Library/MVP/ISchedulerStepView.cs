/*
 * View contract for the scheduling step that also serves as an IEmailReportView. It asks for
 * Windows credentials and warns about cache space for an account and backup set size. It shows
 * ElriViaButtons dialogs that return a WinForms DialogResult.
 */
using System;
using DorbeVex.Client.Library.Core.TaskScheduler;
using System.Windows.Forms;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.MVP.Core;
using DorbeVex.Client.Library.MVP.Views;
using DorbeVex.Client.Library.UI;

namespace DorbeVex.Client.Library.MVP;

public interface ISchedulerStepView : IView, IEmailReportView, IWizardStepView, IDisposable
{
	WindowsCredentials GetCredentials();

	void ShowCacheSpaceWarning(VALSAFEN.Client.Core.AccountManagement.User.Account acc, long backupsetSize);

	DialogResult ShowDialog(string text, ElriViaButtons buttons, MessageBoxIcon icon);
}
