/*
 * Supplies the generic build's UI pieces: the wizard builder, the about form, the wizard container
 * and the home page. One messaging object, created in Initialize from the current account's
 * credentials, is shared by every home page until the logged-in account changes.
 */
using PresentationLibW.View;
using PresentationLibW.ViewModel;
using VALSAFEN.Client.Core.AppServices;
using static VALSAFEN.Client.Core.Global;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.ClientMessaging;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.UI.OldWizards.Online;
using DorbeVex.Client.Library.Wizards;

namespace VALSAFEN.Build.Generic
{ 
    public class GenericBuildUi : BuildUi
    {
        private GenericClientMessaging _genericClientMessaging;

        /// <summary>
        /// Each read creates a new builder, and nothing is cached.
        /// </summary>
        public override IWizardBuilder WizardBuilder => new WizardBuilderGeneric();

        public override IFrmWizardHomePage GetHomePage(Client.Core.Agent.IAgentServiceClient client)
        {
            // Rebuilds the messaging when none exists or when it belongs to another login, so the
            // footer rebrand info is reloaded for the current account.
            if (_genericClientMessaging == null || _genericClientMessaging.Credentials.Login != Account.Login)
            {
                CreateMessaging();
            }
            var viewModel = new GenericHomePageViewModel(client);
            return new GenericHomePageView(_genericClientMessaging)
            {
                DataContext = viewModel
            };
        }

        private void CreateMessaging()
        {
            _genericClientMessaging = new GenericClientMessaging(Account.Credentials);
            _genericClientMessaging.LoadFooterRebrandInfo();
        }

        /// <summary>
        /// Like WizardBuilder, these return a new object on each read.
        /// </summary>
        public override FrmAbout FrmAbout => new FrmAbout();
        public override VALSAFENWizardContainer WizardContainer => new VALSAFENWizardContainer();

        public override void Initialize()
        {
            base.Initialize();
            CreateMessaging();
        }
    }
}
