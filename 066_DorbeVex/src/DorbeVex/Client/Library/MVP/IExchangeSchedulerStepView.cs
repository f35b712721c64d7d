/*
 * View contract for a scheduler wizard step that returns the Windows credentials the user entered.
 */
using VALSAFEN.Client.Core.Threading;

using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.TaskScheduler;

namespace DorbeVex.Client.Library.MVP
{
	public interface IExchangeSchedulerStepView : Core.IView, IWizardStepView, System.IDisposable
	{
		WindowsCredentials GetCredentials();
	}
}
