using DorbeVex.Client.Library.MVP.Presenters;
using DorbeVex.Client.Library.MVP.Views;
using DorbeVex.Client.Library.Wizards;

namespace DorbeVex.Client.Library.MVP
{
    /// <summary>
    /// Implementation of IPresenterLoader
    /// </summary>
    public class PresenterLoader : IPresenterLoader
    {

        /// <summary>
        /// The step supplies its own presenter, so this loader adds no view setup for wizard steps.
        /// </summary>
        public IWizardStepPresenter GetPresenter(IWizardStep wizardStep)
        {
             return wizardStep.GetPresenter();
        }

        /// <summary>
        /// Loads an <see cref="IWizardPresenter"/> for a <see cref="Wizard"/>.
        /// </summary>
        /// <param name="wizard">The wizard object.</param>
        /// <param name="createSuspendedView">Optional mode that allows you to create views that have their layout suspended
        /// until the wizard has completely finished rendering.</param>
        /// <returns>The WizardPresenter that controls the view that displays the wizard.</returns>
        public IWizardPresenter GetPresenter(Wizard wizard, RedrawSuspendMode createSuspendedView = RedrawSuspendMode.NoSuspend)
        {
            // The view is created before the presenter, and the presenter is attached last, after
            // the icon and caption are set.
            WizardView wizardView = this.GetWizardView(createSuspendedView);
			wizardView.Icon = ImageResource.ApplicationIcon;
			wizardView.Text = VALSAFEN.Client.Core.Settings.ApplicationSettings.ApplicationCaptionBranded;
            WizardPresenter presenter = this.GetPresenterCore(wizard);
            wizardView.Presenter = presenter;
            return presenter;
        }

        /// <summary>
        /// Gets the presenter core.
        /// </summary>
        /// <param name="wizard">The wizard.</param>
        /// <returns>The wizard presenter.</returns>
        protected virtual WizardPresenter GetPresenterCore(Library.Wizards.Wizard wizard)
        {
            return new WizardPresenter(wizard, this); 
        }

        /// <summary>
        /// Subclasses override this to supply a different view. The suspend mode is passed straight
        /// to the view's constructor.
        /// </summary>
        protected virtual WizardView GetWizardView(RedrawSuspendMode createSuspendedView) 
        {
            return new WizardView(createSuspendedView); 
        }

    }
}
