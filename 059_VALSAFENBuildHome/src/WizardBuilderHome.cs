/*
 * Wizard builder relying entirely on WizardBuilderBase; its constructor adds no setup.
 */
using DorbeVex.Client.Library.Wizards;

namespace VALSAFEN.Build.Home;

public class WizardBuilderHome : WizardBuilderBase
{
	public WizardBuilderHome()
	{
	}
}
