/*
 * Wizard shell view: it hosts a step view, shows waiting and errors, closes, and raises Completed
 * with true, false or null.
 */
using System;
using DorbeVex.Client.Library.MVP.Core;

namespace DorbeVex.Client.Library.MVP;

public interface IWizardView : IView, IDisposable
{
	void SetWizardStep(IView viewStep);

	void StartWait(string message);

	void StopWait();

	void ShowError(string message);

	void CloseView();

	event Action<bool?> Completed;
}
