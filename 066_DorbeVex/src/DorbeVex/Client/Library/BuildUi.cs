using VALSAFEN.Client.Core.Agent;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.Wizards;
using DorbeVex.Client.Library.UI.OldWizards.Online;

namespace DorbeVex.Client.Library.Core
{
    /// <summary>
    /// The UI half of a product edition (057/058/059 derive from it; BuildLoaderUi finds it in the
    /// build assembly beside 045's Build): the wizards, the home page, the about form and the old
    /// wizard container. The members are those of 066's older Core.Build that moved here.
    /// </summary>
    public abstract class BuildUi
    {
        public abstract IWizardBuilder WizardBuilder { get; }

        public abstract IFrmWizardHomePage GetHomePage(IAgentServiceClient client);

        public abstract FrmAbout FrmAbout { get; }

        public abstract VALSAFENWizardContainer WizardContainer { get; }

        /// <summary>
        /// Each read returns a new instance.
        /// </summary>
        public virtual IPresenterLoader PresenterLoader => new PresenterLoader();

        /// <summary>
        /// Each read returns a new context.
        /// </summary>
        public virtual OnlineBackupWizardContext Context => new OnlineBackupWizardContext();

        /// <summary>
        /// The captions of the sign-in window's sign-up and SSO buttons (039 SignUpViewModel).
        /// </summary>
        public virtual string SignUpButtonText => "Sign up";

        public virtual string OpenSsoButtonText => "Sign in with SSO";

        /// <summary>
        /// Called after the account's Build is initialized at sign-in; editions add their own work.
        /// </summary>
        public virtual void Initialize()
        {
        }
    }
}
