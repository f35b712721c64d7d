/*
 * Builds wizards: setup and easy setup from an IAccountContext, and online, Exchange, MS SQL and
 * ImageStream backup wizards from a WizardContext.
 */
namespace DorbeVex.Client.Library.Wizards;

public interface IWizardBuilder
{
	Wizard BuildSetupWizard(IAccountContext context);

	Wizard BuildEasySetupWizard(IAccountContext context);

	Wizard BuildOnlineBackupWizard(WizardContext context);

	Wizard BuildExchangeBackupWizard(WizardContext context);

	Wizard BuildMsSqlBackupWizard(WizardContext context);

	Wizard BuildImageStreamWizard(WizardContext context);
}
