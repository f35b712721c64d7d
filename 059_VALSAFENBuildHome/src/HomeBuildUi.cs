using PresentationLibW.View;
using PresentationLibW.ViewModel;
using VALSAFEN.Client.Core.Agent;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.ClientMessaging;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.UI.OldWizards.Online;
using DorbeVex.Client.Library.Wizards;

namespace VALSAFEN.Build.Home;

/// <summary>
/// The Home edition's forms, which BuildLoaderUi finds beside HomeBuild (the forms half of the
/// edition, as 057 and 058 hold it).
/// </summary>
public class HomeBuildUi : BuildUi
{
	/// <summary>
	/// Each read creates a new builder, so callers never share one instance.
	/// </summary>
	public override IWizardBuilder WizardBuilder => new WizardBuilderHome();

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
}
