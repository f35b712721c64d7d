/*
 * Supplies the business edition's build configuration. BusinessBuild fixes run flags, the home
 * caption and the backup types on offer, while BusinessBuildUi creates the wizard builder, wizard
 * context, home page, about form and container. The wizard context offers two application types
 * and picks customer-type and referral codes from settings by type. The sign-in step and its
 * presenter add a phone-number check. WizardBuilderBusiness lists the setup steps in a fixed order
 * and then drops some according to build settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PresentationLibW.View;
using PresentationLibW.ViewModel;
using VALSAFEN.Client.Core.Agent;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Contracts.Pelnotia.UserAccount;
using VALSAFEN.Contracts.Shared;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Core.ClientMessaging;
using DorbeVex.Client.Library.MVP.Presenters;
using DorbeVex.Client.Library.MVP.Presenters.Validation;
using DorbeVex.Client.Library.Properties;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.UI.OldWizards.Online;
using DorbeVex.Client.Library.Wizards;
using DorbeVex.Client.Library.Wizards.Steps;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Tools;
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Client.Core.AccountManagement.User;

namespace VALSAFEN.Build.Business
{
    public class BusinessBuild : Client.Core.Settings.Build
    {
        public override bool IsRebrandable { get { return false; } }

        public override string WizardHomeAppCaption(Account account = null)
        {
            string productContent = string.Empty;
            // Only PC-monitor or server-monitor accounts get a suffix; a null account or any other
            // product type leaves the bare application name.
            if (account != null && new[] { ProductType.PcMonitor, ProductType.ServerMonitor }.Contains(account.ProductType))
            {
                // For example, a ServerMonitor account yields the application name followed by "
                // (Server monitoring only)".
                productContent = account.ProductType == ProductType.PcMonitor ? " (PC monitoring only)" : " (Server monitoring only)";
            }
            return ApplicationSettings.ApplicationName + productContent;
        }

        public override string GetAccountExpiredLink(Credentials credentials)
        {
            return UpgradeHelper.BuildUpgradeUrl(credentials, UpgradePageSource.AccountManagementPage);
        }

        public override bool CanDelay => false;

        public override bool AuthorizedToRun => true;

        public override bool CanUpgrade => true;

        /// <summary>
        /// Nine backup-type values are combined with bitwise OR into one value.
        /// </summary>
        public override BackupType AvailableBackupTypes => BackupType.Critical
            | BackupType.FileSystem
            | BackupType.MsSql
            | BackupType.Office365
            | BackupType.MySql
            | BackupType.MsExchange
            | BackupType.Esxi
            | BackupType.MsWss
            | BackupType.Oracle;
    }

    public class BusinessBuildUi : BuildUi
    {
        /// <summary>
        /// Each expression-bodied property here builds a new object on every read, as do Context,
        /// FrmAbout and WizardContainer.
        /// </summary>
        public override IWizardBuilder WizardBuilder => new WizardBuilderBusiness();
        public override OnlineBackupWizardContext Context => new OnlineBackupWizardContextBusiness();
        public override IFrmWizardHomePage GetHomePage(IAgentServiceClient client)
        {
            // The view model wraps the given client and becomes the view's DataContext, so the
            // view's bindings read from it.
            GenericHomePageViewModel viewModel = new GenericHomePageViewModel(client);
            return new GenericHomePageView(new DefaultFooterProvider())
            {
                DataContext = viewModel
            };
        }

        public override FrmAbout FrmAbout => new FrmAbout();

        public override VALSAFENWizardContainer WizardContainer => new VALSAFENWizardContainer();
    }

    public partial class OnlineBackupWizardContextBusiness : OnlineBackupWizardContext
    {
        public override IEnumerable<KeyValuePair<ApplicationType, string>> AvailableApplicationTypes
        {
            get
            {
                // The iterator yields these two pairs in this order each time the sequence is
                // enumerated.
                yield return new KeyValuePair<ApplicationType, string>(ApplicationType.BackupManager,"BackupManager");
                yield return new KeyValuePair<ApplicationType, string>(ApplicationType.OnlineBackupBusiness,"OnlineBackupBusiness");
            }
        }

        protected override string GetCustomerTypeCode(ApplicationType applicationType)
        {
            // Only OnlineBackupBusiness selects the business code; every other type falls back to
            // the general CustomerTypeCode.
            return applicationType == ApplicationType.OnlineBackupBusiness ?
                ApplicationSettings.CustomerTypeCodeBusiness :
                ApplicationSettings.CustomerTypeCode;
        }

        protected override string GetReferralCode(ApplicationType applicationType)
        {
            // The same split applies to referral codes: OnlineBackupBusiness gets the business
            // code, all others the general one.
            return applicationType == ApplicationType.OnlineBackupBusiness ?
                ApplicationSettings.ReferralCodeBusiness :
                ApplicationSettings.ReferralCode;
        }
    }

    public class SignInStepBusiness : SignInStep
    {
        protected override bool AdditionalValidation()
        {
            // Fails when the phone is null, empty or rejected by IsPhoneNumber; the short-circuit
            // means IsPhoneNumber is never called on a null or empty value.
            return !String.IsNullOrEmpty(signUpPhone) && signUpPhone.IsPhoneNumber();
        }

        protected override SignInStepPresenter GetPresenterCore()
        {
            // Swaps in the business presenter so the phone rule below applies to this step.
            return new SignInStepPresenterBusiness(this);
        }
    }

    public class SignInStepPresenterBusiness : SignInStepPresenter
    {
        public SignInStepPresenterBusiness(SignInStep step) : base(step) { }

        protected override IEnumerable<ValidationRule> CreateValidationRules()
        {
            // Copies the inherited rules and appends one, so all base checks still run alongside
            // the phone check keyed to SignUpPhoneError.
            return new List<ValidationRule>(base.CreateValidationRules())
            {
                new RelayValidationRule(nameof(SignUpPhoneError),
                    Resources.SignInStepPresenterBusiness_CreateValidationRules_Phone_number_must_have_length_from_7_to_20_and_may_contain_digits_or________,
                    IsPhoneValid)
            };
        }

        /// <summary>
        /// Keeps the phone field shown so the user can enter the number these rules check.
        /// </summary>
        protected override bool ShouldHidePhoneNumber => false;

        private bool IsPhoneValid()
        {
            return SignUpPhone.IsPhoneNumber();
        }
    }

    public class WizardBuilderBusiness : WizardBuilderBase
    {
        protected override List<IWizardStep> BuildSetupWizardSteps(IAccountContext context)
        {
            // The first three steps are kept in locals so they can be removed by reference below.
            ChangeAccountTypeStep changeAccountTypeStep = new ChangeAccountTypeStep();
            ConfirmPassPhraseStep confirmPassPhraseStep = new ConfirmPassPhraseStep();
            ScannerStep scannerStep = new ScannerStep();
            List<IWizardStep> steps = new List<IWizardStep>
            {
                changeAccountTypeStep,
                confirmPassPhraseStep,
                scannerStep,
                new BackupsetStep(),
                new UpgradeStep(),
                new SchedulerStep(),
                FinishStep.Create(context)
            };

            // Removal after building keeps the remaining steps in order; with both settings on,
            // the wizard becomes Backupset, Upgrade, Scheduler, Finish.
            if (BuildSettings.SkipScannerStep)
            {
                steps.Remove(scannerStep);
            }

            if (BuildSettings.HideChangeAccountType)
            {
                // The account-type change and passphrase confirmation steps are removed together.
                steps.Remove(changeAccountTypeStep);
                steps.Remove(confirmPassPhraseStep);
            }

            return steps;
        }
    }
}
