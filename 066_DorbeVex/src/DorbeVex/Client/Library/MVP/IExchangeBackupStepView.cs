/*
 * View contract for the Exchange backup step, with one call that fills its databases.
 */
using DorbeVex.Client.Library.Core.User;
using DorbeVex.Client.Library.MVP.Core;

namespace DorbeVex.Client.Library.MVP
{
	public interface IExchangeBackupStepView : IView, IWizardStepView
	{
		void FillDatabases();
	}
}
