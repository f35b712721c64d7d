/*
 * Builds wizard presenters. A step supplies its own presenter. A whole wizard gets a new view with
 * the application icon and branded caption, linked to a new presenter that is handed this loader.
 */
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Presenters;
using DorbeVex.Client.Library.MVP.Views;
using DorbeVex.Client.Library.Wizards;

namespace DorbeVex.Client.Library.UI {
	public class PresenterLoader : IPresenterLoader {

		#region IPresenterLoader Members

		public IWizardStepPresenter GetPresenter(IWizardStep wizardStep) {
			return wizardStep.GetPresenter();
		}

		public IWizardPresenter GetPresenter(Wizards.Wizard wizard, RedrawSuspendMode createSuspendedView = RedrawSuspendMode.NoSuspend) {
			var view = GetWizardView(createSuspendedView);

			view.Icon = ImageResource.ApplicationIcon;
			view.Text = VALSAFEN.Client.Core.Global.RebrandingHolder.ApplicationCaptionBranded;

			var presenter = GetPresenterCore(wizard);
			// The view is fully set up before the presenter is attached to it.
			view.Presenter = presenter;

			return presenter;
		}

		#endregion

		/// <summary>
		/// Subclasses override this to supply a different presenter.
		/// </summary>
		protected virtual WizardPresenter GetPresenterCore(Wizards.Wizard wizard) {
			return new WizardPresenter(wizard, this);
		}

		/// <summary>
		/// Override this to supply a different view type.
		/// </summary>
		protected virtual WizardView GetWizardView(RedrawSuspendMode createSuspendedView) {
			return new WizardView(createSuspendedView);
		}
	}
}
