/*
 * View contract for the server backup step: it fills the database list, closes, and asks for
 * Credentials.
 */
using System;
using DorbeVex.Client.Library.MVP.Core;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.Client.Library.MVP;

public interface IServerBackupStepView : IView, IWizardStepView, IDisposable
{
	void FillDatabases();

	void Close();

	Credentials AskCredentials(string description);
}
