using DorbeVex.Client.Library.MVP;

namespace DorbeVex.Client.Library.Wizards.Steps
{
    /// <summary>
    /// Between choosing the backup set and scheduling it: offers the account's upgrade page
    /// (the branded upgrade address with the login, the password as encrypted for the web and
    /// the size of the chosen set). It asks nothing, so it never holds the wizard back.
    /// </summary>
    public class UpgradeStep : WizardStep<IBackupsetContext>
    {
        public override bool IsValid
        {
            get { return true; }
        }

        public override IWizardStepPresenter GetPresenter()
        {
            var view = new UpgradeStepView();
            var presenter = new UpgradeStepPresenter(this);
            view.Presenter = presenter;
            return presenter;
        }
    }
}
