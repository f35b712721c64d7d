/*
 * Wizard step that only shows a splash view. It is always valid, so the wizard can move past it
 * without input, and subclasses can swap the view or presenter through the two virtual factories.
 */
using VALSAFEN.Client.Core.Settings;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Presenters;
using DorbeVex.Client.Library.MVP.Views;

namespace DorbeVex.Client.Library.Wizards.Steps
{
    #region Splash Step

    public class SplashStep : WizardStep<WizardContext>
    {
        #region Constructors

        public SplashStep()
        {
        }

        #endregion

        #region Properties
        #region Overrides of WizardStep

        public override bool IsValid
        {
            get { return true; }
        }

        #endregion

        #endregion
        #region Overrides of IWizardStep

        /// <summary>
        /// The view is created before the presenter, then bound to it.
        /// </summary>
        public override IWizardStepPresenter GetPresenter()
        {
            var view = GetView();
            var presenter = GetPresenterCore();
            view.Presenter = presenter;
            return presenter;
        }

        protected virtual SplashStepView GetView()
        {
            return new SplashStepView();
        }

        protected virtual SplashStepPresenter GetPresenterCore()
        {
            return new SplashStepPresenter(this);
        }

        #endregion
    }

    #endregion
}
