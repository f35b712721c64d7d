namespace DorbeVex.Client.Library.Core
{
	using System;
	using System.Drawing;
	using DorbeVex.Client.Library.MVP;
	using DorbeVex.Client.Library.Wizards;
	using DorbeVex.Client.Library.Wizards.Old.Online;

	/// <summary>
	/// Describes one branded edition of the client: the forms, wizard container and context it
	/// shows, its upgrade link, button colors and positions, startup options and feature limits.
	/// Only GetAccountExpiredLink and CanUseImageStream take the user's credentials, so only those
	/// two answers are given per account; every other member takes no arguments.
	/// SetApplicationDesktopIcon is the one member that acts rather than reports. Any member added
	/// here has to be supplied by every edition that implements this interface.
	/// </summary>
	public interface IBuild
	{
		/// <summary>
		/// Provides presenter loader for OOBE.
		/// </summary>
		IPresenterLoader PresenterLoader { get; }

		/// <summary>
		/// Gets a WizardContext Object.
		/// </summary>
		OnlineBackupWizardContext Context { get; }

		/// <summary>
		/// Gets instance of <see cref="FrmWizardHomePage"/>.
		/// </summary>
		DorbeVex.Client.Library.UI.FrmWizardHomePage HomePage { get; }

		/// <summary>
		/// Gets instance of <see cref="FrmAbout"/>.
		/// </summary>
		DorbeVex.Client.Library.UI.FrmAbout FrmAbout { get; }

		/// <summary>
		/// Gets <see cref="VALSAFENWizardContainer"/> instance.
		/// </summary>
		VALSAFENWizardContainer WizardContainer { get; }

		/// <summary>
		/// Gets value indicating wether auxiliary processes can perform operations.
		/// </summary>
		bool AuthorizedToRun { get; }

		/// <summary>
		/// Sets the icon used by application when minimized to desktop.
		/// </summary>
		void SetApplicationDesktopIcon();

		/// <summary>
		/// Gets value indicating wether the app should show support tab.
		/// </summary>
		bool ShowSupportTab { get; }

		/// <summary>
		/// Gets the upgrade link for an expired account
		/// </summary>
		/// <param name="credentials">The current user's credentials</param>
		/// <returns>The upgrade link</returns>
		String GetAccountExpiredLink(DorbeVex.Client.Library.Core.User.UserCredentials credentials);

		/// <summary>
		/// Can this client delay its start until later.
		/// </summary>
		bool CanDelay { get; }

		/// <summary>
		/// Does the client support auto-start on login.
		/// </summary>
		bool CanAutoStart { get; }

		/// <summary>
		/// Is this version of the AppliciationServices capable of displaying the pop-up when an account expires
		/// </summary>
		bool CanUpgrade { get; }

		/// <summary>
		/// The Foreground Color of the upgrade button
		/// </summary>
		Color UpgradeButtonForeColor { get; }

		/// <summary>
		/// The Color of the Upgrade button when the mouse cursor is hovering over it
		/// </summary>
		Color UpgradeButtonHotColor { get; }

		/// <summary>
		/// The Foreground Color of the menu (i.e. Settings), etc.
		/// </summary>
		Color MenuButtonForeColor { get; }

		/// <summary>
		/// The X Position of the promo sign on the Backup tab/page
		/// </summary>
		int PromoSignXPosition { get; }

		/// <summary>
		/// The Y Position of the menu button (i.e. Settings, About) on the Backup tab/page
		/// </summary>
		int MenuButtonYPosition { get; }

		/// <summary>
		/// Gets value indicating wether the build can be re-branded.
		/// </summary>
		bool IsRebrandable { get; }

		/// <summary>
		/// Gets value indicating caption shown in command-line home application.
		/// </summary>		
		string WizardHomeAppCaption { get; }

		/// <summary>
		/// Gets value indicating wether the image stream can be used for the given credentials.
		/// </summary>
		bool CanUseImageStream(DorbeVex.Client.Library.Core.User.UserCredentials credentials);

		/// <summary>
		/// WizardContext Builder helper class that provides builders for wizards
		/// </summary>
		Wizards.IWizardBuilder WizardBuilder { get; }

		/// <summary>
		/// Gets the client resource specific to build.
		/// </summary>
		IBuildResource Resource { get; }
	}
}
