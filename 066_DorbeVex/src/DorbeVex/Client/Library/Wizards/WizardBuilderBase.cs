/*
 * Assembles Wizard instances from ordered step lists for setup, sign-in, online backup, Exchange
 * backup and MS SQL backup. The setup and online backup lists come from protected virtual methods,
 * so a derived builder can change steps while reusing the public entry points. The Exchange and MS
 * SQL builders are virtual as whole methods. BuildEasySetupWizard returns the same wizard as
 * BuildSetupWizard.
 */
using System;
using System.Collections.Generic;
using VALSAFEN.Client.Core.Engines.Backup.FileSystem;
using DorbeVex.Client.Library.Wizards.Steps;

namespace DorbeVex.Client.Library.Wizards
{
    /// <summary>
    /// The editions' wizard builder (057/058/059 derive from it and change the step lists).
    /// </summary>
    public class WizardBuilderBase : IWizardBuilder
    {
        /// <summary>
        /// Steps run in list order; UpgradeStep sits between backup set selection and scheduling.
        /// </summary>
        public Wizard BuildSetupWizard(IAccountContext context)
        {
            // The context is cast to WizardContext, so an IAccountContext of any other type fails
            // here with InvalidCastException.
            return new Wizard((WizardContext)context, BuildSetupWizardSteps(context).ToArray());
        }

        public Wizard BuildEasySetupWizard(IAccountContext context)
        {
            return BuildSetupWizard(context);
        }

        protected virtual List<IWizardStep> BuildSetupWizardSteps(IAccountContext context)
        {
            return new List<IWizardStep>
                {
                    new SignInStep(),
                    new ScannerStep(),
                    new BackupsetStep(),
                    new UpgradeStep(),
                    new SchedulerStep(),
                    new FinishStep()
                };
        }

        public Wizard BuildSingInWizard(WizardContext context)
        {
            // A one-step wizard holding only SignInStep.
            return new Wizard(context, new IWizardStep[] { new SignInStep() });
        }

        public Wizard BuildOnlineBackupWizard(WizardContext context)
        {
            // The singleton file system cache is refreshed on every call, before any step object
            // is created.
            FileSystemCache.Instance.Refresh();

            return new Wizard(context, BuildOnlineBackupWizardSteps(context).ToArray());
        }

        protected virtual List<IWizardStep> BuildOnlineBackupWizardSteps(WizardContext context)
        {
            // Same order as the setup list, without SignInStep at the start and FinishStep at the
            // end.
            return new List<IWizardStep>
                {
                    new ScannerStep(),
                    new BackupsetStep(),
                    new UpgradeStep(),
                    new SchedulerStep()
                };
        }

        public virtual Wizard BuildExchangeBackupWizard(WizardContext context)
        {
            return new Wizard(context, new IWizardStep[]
                {
                    new ExchangeBackupStep(),
                    new ExchangeSchedulerStep()
                });
        }

        public virtual Wizard BuildMsSqlBackupWizard(WizardContext context)
        {
            return new Wizard(context, new IWizardStep[]
                {
                    new ServerBackupStep(),
                    new MsSqlSchedulerStep()
                });
        }

        // The image-stream wizard's steps are not in the first commit.
        public virtual Wizard BuildImageStreamWizard(WizardContext context)
        {
            throw new NotSupportedException("The image-stream wizard's steps are not built.");
        }
    }
}
