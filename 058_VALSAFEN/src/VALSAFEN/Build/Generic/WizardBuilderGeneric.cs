/*
 * Assembles the wizard step sequences for the generic build. Setup runs the account type change,
 * passphrase confirmation, scanner, backup set and scheduler steps, then trims them by build
 * settings. Online backup runs the scanner, backup set and scheduler steps, dropping the scanner
 * when it is configured to be skipped.
 */
using VALSAFEN.Client.Core.Settings;
using DorbeVex.Client.Library.Wizards;
using DorbeVex.Client.Library.Wizards.Steps;
using System.Collections.Generic;

namespace VALSAFEN.Build.Generic
{
    public class WizardBuilderGeneric : WizardBuilderBase
    {
        protected override List<IWizardStep> BuildSetupWizardSteps(IAccountContext context)
        {
            var chgAcctStep = new ChangeAccountTypeStep();
            var confirmPassphraseStep = new ConfirmPassPhraseStep();
            var scannerStep = new ScannerStep();

            // Steps run in list order. The local references let optional steps be removed by
            // identity below.
            var steps = new List<IWizardStep>
            {
                chgAcctStep,
                confirmPassphraseStep,
                scannerStep,
                new BackupsetStepGeneric(),
                new SchedulerStep()
            };

            if (BuildSettings.SkipScannerStep)
            {
                steps.Remove(scannerStep);
            }

            // Passphrase confirmation is dropped together with the account type step. When both
            // flags are set, only the backup set and scheduler steps remain.
            if (BuildSettings.HideChangeAccountType)
            {
                steps.Remove(chgAcctStep);
                steps.Remove(confirmPassphraseStep);
            }

            return steps;
        }

        protected override List<IWizardStep> BuildOnlineBackupWizardSteps(WizardContext context)
        {
            if (BuildSettings.SkipScannerStep)
            {
                return new List<IWizardStep>
                {
                    new BackupsetStepGeneric(),
                    new SchedulerStep()
                };
            }

            return new List<IWizardStep>
            {
                new ScannerStep(),
                new BackupsetStepGeneric(),
                new SchedulerStep()
            };
        }
    }
}
