/*
 * Home-page tile for Microsoft SQL Server backups on BackupBaseViewModel. Construction sets
 * visibility from the build and account features. Then, only for a Windows administrator, it
 * probes in the background whether SQL Server is installed and sets availability from the result.
 * Starting a backup and running setup both pass the base auth/MFA check first. Setup also requires
 * administrator rights and otherwise shows a message box.
 */
namespace PresentationLibW.ViewModel.Backup;

using System;
using System.Windows.Forms;
using VALSAFEN.Client.Core.Schedule;
using VALSAFEN.Client.Core.AccountManagement;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core;
using static VALSAFEN.Client.Core.Global;
using VALSAFEN.Client.Core.Localization;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Tools.Server;
using VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.Impersonation;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.Wizards;
using DorbeVex.ObraLio.Contracts;
using DorbeVex.Client.Library.Properties;
using DorbeVex.Client.Library.Tools;
using Operations;
using BackupOption = VALSAFEN.Client.Core.Engines.Domain.BackupOption;

internal sealed class MsSqlBackupViewModel : BackupBaseViewModel {
  public MsSqlBackupViewModel(GenericHomePageViewModel parentViewModel)
    :base(parentViewModel, BackupOption.IsMSSql) {
    this.UpdateIsVisible();
  }

  private void UpdateIsVisible() {
    if (Design.Mode) {
      // dont call any method that use SharedContext in design mode
      this.IsVisible = true;
      return;
    }

    if (Global.BuildLoader.Build.AvailableBackupTypes.HasFlag(BackupType.MsSqlServerBackup) && Account.EnabledFeatures.Sql && this.IsFullUiVisible) {
      this.IsVisible = true;

      // Stays unavailable until the probe succeeds; for non-administrators no probe runs, so it
      // remains false.
      this.IsAvailable = false;      
      if (WindowsUserContext.AmIAdministrator()) {
        // The current Operation is captured here and reassigned inside the worker. This makes the
        // probe run within the caller's operation, and its exceptions are reported to that
        // operation rather than escaping the task.
        var parentOp = Operation.Current;
        this.IsUpdating = true;
        ObserveErrors(System.Threading.Tasks.Task.Factory.StartNew(() => {
          Operation.Current = parentOp;
          try {
            var isAvailableTemp = ServerTools.IsMSSqlPresent();              
            this.IsAvailable = isAvailableTemp;
          } catch (Exception exception) {
            parentOp?.Error(exception);
          }
        }).ContinueWith(t => {
          // The continuation runs after the probe whether it succeeded or threw, so the updating
          // flag is cleared either way.
          this.IsUpdating = false;
        }));

      }
    } else {
      this.IsVisible = false;
    }
  }

  public override string WhyUnavailableExplanation => Resources.MSSQLBackupViewModel_WhyUnavailableExplanation;

  protected override string GetRequirementsLink() => "https://help.vendor.example/cb-ms-sql-server.html";

  /// <summary>
  /// Reads the account's flag directly, unlike the image stream tile, which queries a repository in
  /// the background.
  /// </summary>
  public override bool IsBackupsetAlreadyExist => Account.HasConfiguredMsSqlBackupset;

  protected override string GetLastBackupDate() {
    var date = new MsSqlRepository(Account.Login).GetLastBackupDate();

    // A null date from the repository means no backup has run. It selects the "never" text and
    // clears HaveLastBackupDate.
    bool hasBackup = date != null;
    var lastBackupText = hasBackup
                           ? string.Format(LocalizationManager.GetApplicationCulture(), "{0:dd MMM yyyy}", date)
                           : Resources.SqlBackupViewModel_GetLastBackupDate_Never;

    this.HaveLastBackupDate = hasBackup;
    return Resources.LastBackup + " " + lastBackupText;
  }

  public override string BackupTypeName => Resources.GenericHomePageView_SqlServerBackup_Label_Content;

  public override BackupTypes BackupTypeKey => BackupTypes.MsSqlBackup;
  public override string BackupButtonToolTip => Resources.WizardsHome_RunSqlBackup;
  public override string ConfigureButtonToolTip => Resources.WizardsHome_MsSqlDescription;
  protected override PageUrlType HistoryPageType => PageUrlType.MSSqlBackupHistoryEvents;

  protected override void StartBackupInternal() {
    if (this.RefreshAuthAndHardCheckMfa()) {
      return;
    }

    BackupScheduler.StartMsSqlBackup(Account.Credentials);
  }

  protected override void RunSetupWizard() {
    if (this.RefreshAuthAndHardCheckMfa()) {
      return;
    }

    // Non-administrators get an exclamation message box with the application name and "Microsoft
    // SQL Server" formatted in, and no wizard opens.
    if (WindowsUserContext.AmIAdministrator()) {
      var context = new MsSqlBackupWizardContext(Account, ServiceClient);
      var wizard = Global.BuildLoader.BuildUi().WizardBuilder.BuildMsSqlBackupWizard(context);
      UIContextHolder.Context.OpenSetupWizard(wizard, ApplicationSettings.IntegrateMsSqlWizardToHomePage);
    } else {
      ElriVia.Show(null, Resources.ServerWizard_Requires_Administrator_Privilegies_Message.F(ApplicationSettings.ApplicationName, "Microsoft SQL Server"), ElriViaButtons.OK, MessageBoxIcon.Exclamation);
    }
  }

  protected override void RemoveBackup() {
    // Passes the SQL Server sweeper method and the localized type label to the base
    // RemoveBackupset.
    this.RemoveBackupset(BackupsetSweeper.RemoveSqlServerBackupset, Resources.SqlBackupViewModel_StartRemoveBackupExecute_MS_SQL_Server);
  }
}
