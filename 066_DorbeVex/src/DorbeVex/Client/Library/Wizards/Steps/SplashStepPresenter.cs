using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Presenters.Core;

namespace DorbeVex.Client.Library.Wizards.Steps
{
    /// <summary>
    /// The splash page asks nothing; its presenter only shows it.
    /// </summary>
    public class SplashStepPresenter : WizardStepPresenter<SplashStep, IWizardStepView>
    {
        public SplashStepPresenter(SplashStep step) : base(step)
        {
        }
    }
}
