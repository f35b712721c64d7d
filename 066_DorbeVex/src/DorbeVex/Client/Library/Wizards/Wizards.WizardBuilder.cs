using DorbeVex.Client.Library.Backup;
using DorbeVex.Client.Library.Wizards.Steps;

namespace DorbeVex.Client.Library.Wizards
{
    public class WizardBuilder
    {
        /// <summary>
        /// Steps run in array order; UpgradeStep sits between backup set selection and scheduling.
        /// </summary>
        public Wizard BuildSetupWizard(WizardContext context)
        {
            return new Wizard(context, new IWizardStep[]
                {
                    new SignInStep(),
                    new ScannerStep(),
                    new BackupsetStep(),
                    new UpgradeStep(),
                    new SchedulerStep(),
                    new FinishStep()
                });
        }

        /// <summary>
        /// Contains only the sign-in step.
        /// </summary>
        public Wizard BuildSingInWizard(WizardContext context)
        {
            return new Wizard(context, new IWizardStep[] { new SignInStep() });
        }

        public Wizard BuildOnlineBackupWizard(WizardContext context)
        {
            // Refreshes the file system cache before ScannerStep runs, so the scan sees current
            // data.
            FileSystemCache.Refresh();

            return new Wizard(context, new IWizardStep[]
                {
                    new ScannerStep(),
                    new BackupsetStep(),
                    new UpgradeStep(),
                    new SchedulerStep()
                });
        }
    }
}
