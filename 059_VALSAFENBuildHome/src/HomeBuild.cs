using PresentationLibW.View;
using PresentationLibW.ViewModel;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Contracts.Shared;
using CalnoNo;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.ClientMessaging;
using DorbeVex.Client.Library.Tools;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.UI.OldWizards.Online;
using DorbeVex.Client.Library.Wizards;
using DorbeVex.Common;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Build.Home;

/// <summary>
/// Home edition settings; every member is fixed, and none reads its own state.
/// </summary>
public class HomeBuild : DorbeVex.Client.Library.Core.Build
{
	/// <summary>
	/// Each read creates a new builder, so callers never share one instance.
	/// </summary>
	public override IWizardBuilder WizardBuilder => new WizardBuilderHome();

	public override bool IsRebrandable => false;

	/// <summary>
	/// Appends a space and three characters, given as code points, to the application name on every
	/// read.
	/// </summary>
	public override string WizardHomeAppCaption => ApplicationSettings.ApplicationName + " " + (char)30115 + (char)20307 + (char)29256;

	public override string GetAccountExpiredLink(UserCredentials credentials)
	{
		return UpgradeHelper.BuildUpgradeUrl(credentials, UpgradePageSource.StorageAccountExpired);
	}

	/// <summary>
	/// Flags are combined, so exactly these two backup types are offered.
	/// </summary>
	public override BackupType AvailableBackupTypes => BackupType.BusinessVaultBackup | BackupType.AzureBlob;

	public override bool CanDelay => false;

	public override IFrmWizardHomePage GetHomePage(IAgentServiceClient client)
	{
		// Each call builds a separate view model and view bound to the given client.
		GenericHomePageViewModel dataContext = new GenericHomePageViewModel(client);
		GenericHomePageView genericHomePageView = new GenericHomePageView(new DefaultFooterProvider());
		genericHomePageView.DataContext = dataContext;
		return genericHomePageView;
	}

	public override FrmAbout FrmAbout => new FrmAbout();

	/// <summary>
	/// Like the about box, each read returns a new container.
	/// </summary>
	public override VALSAFENWizardContainer WizardContainer => new VALSAFENWizardContainer();

	public override bool AuthorizedToRun => true;

	public override bool CanUpgrade => true;

	public override bool UseExternalLibraryCommunicator => false;
}
