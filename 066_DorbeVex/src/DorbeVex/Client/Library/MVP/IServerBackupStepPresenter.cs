/*
 * Presenter contract for picking server databases. It lists servers and databases, tests a
 * connection, validates a database and sets whether a database is selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;
using DorbeVex.Client.Library.MVP.Core;

namespace DorbeVex.Client.Library.MVP;

public interface IServerBackupStepPresenter : IPresenter, IWizardStepPresenter, IDataErrorInfo, INotifyPropertyChanged, IDisposable
{
	Account Account { get; }

	long BackupsetSize { get; set; }

	List<ServerDatabase> GetServerDatabases();

	/// <summary>
	/// This variant may ask for credentials and reports a cancelled prompt through the out flag.
	/// </summary>
	List<ServerDatabase> GetServerDatabasesAskCred(out bool cancelled);

	ServerUnit ServerUnit { get; }

	IEnumerable<ServerUnit> Servers { get; }

	void Validate();

	/// <summary>
	/// Returns a string rather than a bool, and the interface does not define what an empty result
	/// means.
	/// </summary>
	string TestServerConnection(ServerDatabase serverName);

	string ValidateDatabase(ServerDatabase db);

	void SelectDatabase(ServerDatabase db, bool selected);
}
