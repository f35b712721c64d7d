/*
 * Gets presenters for a single wizard step or a whole wizard. The wizard overload can ask for a
 * view with redraw suspended, and by default it uses NoSuspend.
 */
using DorbeVex.Client.Library.MVP.Views;
using DorbeVex.Client.Library.Wizards;

namespace DorbeVex.Client.Library.MVP;

public interface IPresenterLoader
{
	IWizardStepPresenter GetPresenter(IWizardStep wizardStep);

	IWizardPresenter GetPresenter(Wizard wizard, RedrawSuspendMode createSuspendedView = RedrawSuspendMode.NoSuspend);
}
