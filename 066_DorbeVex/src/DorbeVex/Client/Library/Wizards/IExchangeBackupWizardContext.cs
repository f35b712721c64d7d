/*
 * Shared state for the Exchange backup wizard: the account, server, databases, an ExchangeManager,
 * a first-run flag and a writable backup-set size. It is disposable, so whoever owns it must
 * dispose it.
 */
using System;
using System.Collections.Generic;
using DorbeVex.Client.Library.Core.User;
using DorbeVex.Client.Library.Core.Exchange;

namespace DorbeVex.Client.Library.Wizards
{
	public interface IExchangeBackupWizardContext : IDisposable, WizardContext
	{
		long BackupsetSize { get; set; }

		Account Account { get; }

		ExchangeServer ExchangeServer { get; }

		IEnumerable<ExchangeDatabase> Databases { get; }

		ExchangeManager ExchangeManager { get; }

		Boolean FirstRun { get; }
	}
}
