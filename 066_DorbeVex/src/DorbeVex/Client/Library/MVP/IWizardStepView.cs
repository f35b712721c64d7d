/*
 * Wizard step view contract that adds whether the instruction is shown.
 */
using System;
using DorbeVex.Client.Library.MVP.Core;

namespace DorbeVex.Client.Library.MVP;

public interface IWizardStepView : IView, IDisposable
{
	bool DoShowInstruction { get; }
}
