/*
 * Home-page tile for image stream backups, which the code tracks under the AdvancedFolder backup
 * type, built on BackupBaseViewModel. Visibility is decided once at construction. Starting a
 * backup and opening setup both run the base auth/MFA check first. Setup reapplies any saved
 * folder schedule before it opens the wizard. Whether a backupset exists is rechecked in the
 * background each time the property is read.
 */
namespace PresentationLibW.ViewModel.Backup;

using System;
using System.Threading.Tasks;
using VALSAFEN.Client.Core.Schedule;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Backup.PolicyAppliers;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.AccountManagement;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core;
using static VALSAFEN.Client.Core.Global;
using VALSAFEN.Client.Core.Localization;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.TaskScheduler;
using VALSAFEN.Contracts.Pelnotia.ImageStream;
using DorbeVex.Client.Library.UI;
using DorbeVex.ObraLio.Contracts;
using DorbeVex.Client.Library.Tools;
using DorbeVex.Client.Library.Wizards;
using DorbeVex.Client.Library.Properties;
using BackupOption = VALSAFEN.Client.Core.Engines.Domain.BackupOption;

internal class ImageStreamViewModel : BackupBaseViewModel {
  /// <summary>
  /// Cached result of the last background backupset check; it is false until the first check
  /// finishes.
  /// </summary>
  private bool _isBackupsetAlreadyExist;
  private readonly LastBackupDateRepository _lbRepository = new LastBackupDateRepository();
  private readonly IImageStreamRepository _imageStreamRepository = new ImageStreamRepository(null, null);

  public ImageStreamViewModel(GenericHomePageViewModel parentViewModel) : base(parentViewModel, BackupOption.IsImagestream) {
    this.UpdateIsVisible();
  }

  private void UpdateIsVisible() {
    // Visible only when all three hold: the build offers AdvancedFolder, the account has that
    // feature enabled, and the full UI is shown. Availability is always true here.
    this.IsVisible = Global.BuildLoader.Build.AvailableBackupTypes.HasFlag(BackupType.AdvancedFolder) && Account.EnabledFeatures.AdvancedFolder && this.IsFullUiVisible;
    this.IsAvailable = true;
  }

  protected override void StartBackupInternal() {
    // A true result from the base check aborts the run before anything is scheduled.
    if (this.RefreshAuthAndHardCheckMfa()) {
      return;
    }
    BackupScheduler.StartImageStreamBackup(Account);
  }

  protected override void RunSetupWizard() {
    if (this.RefreshAuthAndHardCheckMfa()) {
      return;
    }

    ImageStreamSettings imageStreamSettings = this._imageStreamRepository.GetSettings(Account);

    // The stored schedule is reapplied only when settings exist and list at least one folder. The
    // task uses the saved run-as Windows credentials when enabled, otherwise a null identity.
    if (imageStreamSettings != null) {
      if (imageStreamSettings.ImageStreamFolders != null && imageStreamSettings.ImageStreamFolders.Count > 0) {
        var runAs = imageStreamSettings.RunAsEnabled ? new WindowsCredentials(imageStreamSettings.RunAsUsername, imageStreamSettings.RunAsPassword) : null;
        var folderUnits = this._imageStreamRepository.GetFolders(Account.Login, imageStreamSettings, null);
        new ImageStreamScheduleApplier(Account).ApplySchedule(DorbeVex.Client.Library.Core.TaskScheduler.ScheduledTaskIdentity.FromCredentials(runAs), folderUnits);
      }

    }
    // The wizard opens whenever the check passes, even when no settings were stored; in that case
    // the context receives null settings.
    var wizard = Global.BuildLoader.BuildUi().WizardBuilder.BuildImageStreamWizard(new ImageStreamWizardContext(Account, imageStreamSettings));
    UIContextHolder.Context.OpenSetupWizard(wizard, ApplicationSettings.IntegrateAdvancedWizardToHomePage);
  }

  protected override void RemoveBackup() {
    this.RemoveBackupset(BackupsetSweeper.RemoveAdvFolderBackupset, Resources.ImageStreamViewModel_StartRemoveBackupExecute_Advanced_folder);
  }

  protected override PageUrlType HistoryPageType => PageUrlType.AdvancedBackupHistoryEvents;
  public override bool IsBackupsetAlreadyExist {
    get {
      // Returns the cached value at once and queries the repository on a worker thread. Only a
      // changed result updates the cache and raises PropertyChanged, so bindings re-read the
      // getter and get the fresh value. That read starts another check, which finds no change.
      Task.Factory.StartNew(() => {
        var isExists = this._imageStreamRepository.HasBackupset(Account, string.Empty);
        if (isExists != this._isBackupsetAlreadyExist) {
          this._isBackupsetAlreadyExist = isExists;
          this.OnPropertyChanged(nameof(this.IsBackupsetAlreadyExist));
        }
      });
      return this._isBackupsetAlreadyExist;
    }
  }

  protected override string GetLastBackupDate() {
    var lastBackupDate = this._lbRepository.GetLastBackupDate(this.ParentViewModel.Account.Login, BackupType.AdvancedFolder);

    // A default(DateTime) from the repository means no recorded backup. It selects the "never"
    // text and clears HaveLastBackupDate.
    bool hasBackup = lastBackupDate != default(DateTime);
    var lastBackupText = hasBackup
                           ? string.Format(LocalizationManager.GetApplicationCulture(), "{0:dd MMM yyyy}", lastBackupDate)
                           : Resources.ImageStreamViewModel_GetLastBackupDate_Never;
    this.HaveLastBackupDate = hasBackup;
    return Resources.LastBackup + " " + lastBackupText;
  }

  public override string BackupTypeName => Resources.GenericHomePageView_AdvancedFolderBackup_Label_Content;
  public override BackupTypes BackupTypeKey => BackupTypes.ImageStreamBackup;
  public override string BackupButtonToolTip => Resources.WizardsHome_RunImageStreamBackup;
  public override string ConfigureButtonToolTip => Resources.WizardsHome_ConfigImageStreamBackup;
}
