using DorbeVex.Client.Library.MVP;

namespace DorbeVex.Client.Library.Wizards.Steps
{
    /// <summary>
    /// The set-up wizard's last page: the account is signed in and its backup set scheduled; it
    /// offers the account's page on the web and asks nothing, so it never holds the wizard back.
    /// </summary>
    public class FinishStep : WizardStep<IBackupsetContext>
    {
        /// <summary>
        /// The finish step of the wizard over this account context (057's set-up wizard).
        /// </summary>
        public static FinishStep Create(IAccountContext context)
        {
            return new FinishStep { Context = context as WizardContext };
        }

        public override bool IsValid
        {
            get { return true; }
        }

        public override IWizardStepPresenter GetPresenter()
        {
            var view = new FinishStepView();
            var presenter = new FinishStepPresenter(this);
            view.Presenter = presenter;
            return presenter;
        }
    }
}
