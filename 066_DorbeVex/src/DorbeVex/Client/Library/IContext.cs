/*
 * Lists the modes the startup wizard can open in, and the calls through which client code opens
 * that wizard, the options window and a setup wizard.
 */
using DorbeVex.Client.Library.Core.ClientMessaging;

namespace DorbeVex.Client.Library
{
	public enum StartupModes
	{
		None,
		EasyBackup,
		Advanced,
		NewPassphraseSetting
	}

	public interface IContext
	{
		void ShowStartupWizard(StartupModes startupMode, System.Action<bool> completed = null);
		UI.IFrmWizardHomePage FrmWizardHomePage { get; }

		void ShowOptions();
		void OpenSetupWizard(Wizards.Wizard wizard, bool allowSeparateWindow);
	}
}
