/*
 * Supplies the Exchange server backup tile. Its availability depends on a background check that
 * runs only for administrators. It reads the last backup date from the Exchange repository, starts
 * backups through the scheduler, opens the Exchange wizard only for administrators, and removes
 * the Exchange backupset through the base confirmation flow.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.AccountManagement;
using VALSAFEN.Client.Core.Agent;
using VALSAFEN.Client.Core.AppServices;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Localization;
using VALSAFEN.Client.Core.Schedule;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.Client.Core.Tools.Server;
using VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount;
using VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService;
using VALSAFEN.Contracts.Shared;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Core.Impersonation;
using DorbeVex.Client.Library.Properties;
using DorbeVex.Client.Library.Tools;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.Wizards;
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Client.Core.DB.Repositories;

// ReSharper disable once CheckNamespace
namespace PresentationLibW.ViewModel.Backup
{
    internal sealed class ExchangeBackupViewModel : BackupBaseViewModel
    {
        public ExchangeBackupViewModel(GenericHomePageViewModel parentViewModel)
            : base(parentViewModel, BackupOption.IsMSExchange)
        {
            // Runs in the constructor, so the background check's error observer is attached from
            // the thread that creates the view model.
            UpdateIsVisible();
        }

        private void UpdateIsVisible()
        {
            if (Design.Mode)
            {
                // In design mode the tile only becomes visible, and because availability is never
                // set it stays false.
                IsVisible = true;
                return;
            }

            // Needs the build to offer this backup type, the account feature to be enabled and the
            // full UI to be shown; otherwise IsVisible stays false.
            if (Global.BuildLoader.Build.AvailableBackupTypes.HasFlag(BackupType.MSExchange) && Global.Account.EnabledFeatures.Exchange && IsFullUiVisible)
            {
                IsVisible = true;
                // The tile starts out unavailable, and for a user who is not an administrator
                // nothing later changes that.
                IsAvailable = false;

                if (WindowsUserContext.AmIAdministrator())
                {
                    // The current operation is captured here and set again on the worker thread,
                    // so errors raised there are reported against it.
                    var parentOp = Operations.Operation.Current;
                    IsUpdating = true;

                    ObserveErrors(Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            Operations.Operation.Current = parentOp;

                            var ms = ServerTools.IsMSExchangePresent();
                            // Availability comes from whether the server check finds the product
                            // on this machine.
                            IsAvailable = ms;
                        }
                        catch (Exception e)
                        {
                            // After an error, IsAvailable keeps the false value it had when the
                            // check began.
                            parentOp?.Error(e);
                        }
                    }).ContinueWith(t => { IsUpdating = false; }));
                }
            }
        }

        public override string WhyUnavailableExplanation => Resources.MSExchangeBackupViewModel_WhyUnavailableExplanation;

        protected override string GetRequirementsLink() => "https://docs.vendor.example/cb-ms-exchange-server.html";

        public override bool IsBackupsetAlreadyExist => Global.Account.HasConfiguredExchangeBackupset;

        protected override PageUrlType HistoryPageType => PageUrlType.ExchangeBackupHistoryEvents;

        protected override string GetLastBackupDate()
        {
            var lastBackupDate = ExchangeRepository.GetLastBackupDate(Global.Account.Login);
            // A null date from the repository means no backup has been recorded.
            var haveLastBackupDate = lastBackupDate.HasValue;
            // Dates use the application culture, with a two-digit day, abbreviated month and
            // four-digit year.
            var strDate = haveLastBackupDate
                ? // ReSharper disable once LocalizableElement
                string.Format(LocalizationManager.GetApplicationCulture(), "{0:dd MMM yyyy}", lastBackupDate)
                : Resources.ExchangeBackupViewModel_GetLastBackupDate_Never;
            HaveLastBackupDate = haveLastBackupDate;

            return Resources.LastBackup + " " + strDate;
        }

        public override string BackupTypeName => Resources.GenericHomePageView_MSExchangeBackup_Label_Content;

        public override BackupTypes BackupTypeKey => BackupTypes.ExchangeBackup;

        public override string BackupButtonToolTip => Resources.WizardsHome_RunExchangeBackup;

        public override string ConfigureButtonToolTip => Resources.WizardsHome_ExchangeDescription;

        protected override void StartBackupInternal()
        {
            if (RefreshAuthAndHardCheckMfa())
                return;

            // Started with the global account's credentials, and only when the check above
            // returned false.
            BackupScheduler.StartExchangeBackup(Global.Account.Credentials);
        }

        protected override void RunSetupWizard()
        {
            if (RefreshAuthAndHardCheckMfa())
                return;

            // The wizard needs administrator rights; other users only get a warning message naming
            // the application.
            if (WindowsUserContext.AmIAdministrator())
            {
                // The wizard context receives the current agent client, so it may be null if no
                // client has been set.
                var context = new ExchangeBackupWizardContext(Global.Account, ServiceClient);
                var wizard = Global.BuildLoader.BuildUi().WizardBuilder.BuildExchangeBackupWizard(context);
                UIContextHolder.Context.OpenSetupWizard(wizard, ApplicationSettings.IntegrateExchangeWizardToHomePage);
            }
            else
                ElriVia.Show(null, Resources.ServerWizard_Requires_Administrator_Privilegies_Message.F(ApplicationSettings.ApplicationName, "Microsoft Exchange Server"), ElriViaButtons.OK, MessageBoxIcon.Warning);
        }

        protected override void RemoveBackup()
        {
            RemoveBackupset(BackupsetSweeper.RemoveExchangeServerBackupset, Resources.ExchangeBackupViewModel_StartRemoveBackupExecute_MS_Exchange);
        }
    }
}
