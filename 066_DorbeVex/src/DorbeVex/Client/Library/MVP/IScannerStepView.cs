/*
 * View contract for the scan step: it shows scan accumulators and the advanced
 * SmartScannerSettings, and each call returns a bool outcome.
 */
using System;
using VALSAFEN.Client.Core.Engines.Backup.SmartScanner;
using DorbeVex.Client.Library.MVP.Core;

namespace DorbeVex.Client.Library.MVP;

public interface IScannerStepView : IView, IWizardStepView, IDisposable
{
	bool ShowScanResults(SmartScannerAccumulator[] accumulators);

	bool ShowAdvancedOptions(SmartScannerSettings settings);
}
