/*
 * Presenter contract for the Exchange backup wizard step. It is a bindable source, with change
 * notification and per-property error strings. It exposes the account, the server, the databases
 * and an editable backup-set size.
 */
using System.Collections.Generic;
using System.ComponentModel;
using DorbeVex.Client.Library.Core.User;
using DorbeVex.Client.Library.Core.Exchange;
using DorbeVex.Client.Library.MVP.Core;

namespace DorbeVex.Client.Library.MVP
{
	public interface IExchangeBackupStepPresenter : IDataErrorInfo, INotifyPropertyChanged, IPresenter, IWizardStepPresenter
	{
		Account Account { get; }

		long BackupsetSize { get; set; }

		List<ExchangeDatabase> Databases { get; }

		ExchangeServer ExchangeServer { get; }

		void Validate();
	}
}
