using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Core;
using DorbeVex.Client.Library.MVP.Presenters.Core;
using DorbeVex.Client.Library.Properties;
using Global = VALSAFEN.Client.Core.Global;

namespace DorbeVex.Client.Library.Wizards.Steps
{
    /// <summary>
    /// The finish page: the signed-in account's page on the web (the branded address with the
    /// login and the password as encrypted for the web) and the Finish
    /// caption of the last button.
    /// </summary>
    public class FinishStepPresenter : WizardStepPresenter<FinishStep, IView>, IFinishStepPresenter
    {
        public FinishStepPresenter(FinishStep step) : base(step)
        {
        }

        public string Url
        {
            get
            {
                var account = Step.StepContext.Account;
                return Global.RebrandingHolder.UrlMyAccountPage.Replace("{username}", account.Login).Replace("{encryptpasswd}", account.PasswordEncForWeb);
            }
        }

        public override string TextMoveNext
        {
            get { return Resources.Wizard_FinishButton_Text; }
        }
    }
}
