using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Core;
using DorbeVex.Client.Library.MVP.Presenters.Core;
using DorbeVex.Client.Library.Properties;
using Global = VALSAFEN.Client.Core.Global;

namespace DorbeVex.Client.Library.Wizards.Steps
{
    /// <summary>
    /// The finish page: the account's page on the web (the branded address) and the Finish
    /// caption of the last button.
    /// </summary>
    public class FinishStepPresenter : WizardStepPresenter<FinishStep, IView>, IFinishStepPresenter
    {
        public FinishStepPresenter(FinishStep step) : base(step)
        {
        }

        public string Url
        {
            get { return Global.RebrandingHolder.UrlMyAccountPage; }
        }

        public override string TextMoveNext
        {
            get { return Resources.Wizard_FinishButton_Text; }
        }
    }
}
