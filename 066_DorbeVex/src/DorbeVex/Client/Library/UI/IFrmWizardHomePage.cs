/*
 * Contract for the wizard home window: icon, text, Left and Top as doubles, a local backup file
 * and mode flags.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DorbeVex.Client.Library.UI;

public interface IFrmWizardHomePage
{
	Icon Icon { get; set; }

	string LocalBackupFile { get; set; }

	string Text { get; set; }

	bool ForceShowExchange { get; set; }

	bool IsLogout { get; set; }

	bool GoToClassicView { get; set; }

	bool Recreate { get; set; }

	double Left { get; }

	double Top { get; }

	void Close();

	/// <summary>
	/// Hosts WinForms content in the window and moves to the home page or the welcome page. The
	/// welcome page reports StartupModes through a callback.
	/// </summary>
	void SetWindowsFormsContent(Control control);

	void GoToHomePage();

	void GoToWelcomePage(Action<StartupModes> completed);

	void Hide();

	void Show();
}
