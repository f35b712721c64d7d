using VALSAFEN.Contracts.Shared;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Core;
using DorbeVex.Client.Library.MVP.Presenters.Core;
using Global = VALSAFEN.Client.Core.Global;

namespace DorbeVex.Client.Library.Wizards.Steps
{
    /// <summary>
    /// The upgrade page's address for the account and the set chosen in the wizard; it changes
    /// when the set's size does.
    /// </summary>
    public class UpgradeStepPresenter : WizardStepPresenter<UpgradeStep, IView>, IUpgradeStepPresenter
    {
        private string shownUrl;

        public UpgradeStepPresenter(UpgradeStep step) : base(step)
        {
        }

        public string Url
        {
            get
            {
                var account = Step.StepContext.Account;
                return Global.RebrandingHolder.UrlUpgrade(account.Login, account.PasswordEncForWeb, Step.StepContext.BackupsetSize, UpgradePageSource.Wizard.ToString());
            }
        }

        public bool UpgradeUrlChanged
        {
            get
            {
                string url = Url;
                bool changed = url != shownUrl;
                shownUrl = url;
                return changed;
            }
        }
    }
}
