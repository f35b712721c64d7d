using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB.Repositories;
using DorbeVex.Client.Library.Exceptions;
using DorbeVex.Client.Library.MVP;
using Global = VALSAFEN.Client.Core.Global;

namespace DorbeVex.Client.Library.Wizards.Steps
{
    /// <summary>
    /// The step where the files and folders of the online backup set are chosen: Init loads the
    /// account's stored set (with what the scanner found) into the context's protect manager;
    /// Submit saves the scan settings and refuses a set larger than the account may back up.
    /// The set itself is stored by the scheduler step.
    /// </summary>
    public class BackupsetStep : WizardStep<IBackupsetContext>
    {
        public BackupsetStepPresenter Presenter { get; private set; }

        public Account Account
        {
            get { return StepContext.Account; }
        }

        public long BackupsetSize
        {
            get { return StepContext.BackupsetSize; }
        }

        /// <summary>
        /// A set with no file or folder cannot be backed up.
        /// </summary>
        public override bool IsValid
        {
            get { return StepContext.ProtectManager != null && StepContext.ProtectManager.HasFilesOrFolders(); }
        }

        public override void Init()
        {
            base.Init();
            var protectManager = Global.ProtectManagerFactory.Create();
            OnlineBackupRepository.Load(Account.Login, protectManager);
            protectManager.WithScannerSettings(StepContext.Scanner.SmartScannerSettings);
            StepContext.ProtectManager = protectManager;
        }

        public override void Submit()
        {
            StepContext.ScannerRepository.Save(StepContext.Scanner.SmartScannerSettings);
            if (!Account.CanBackupSize(BackupsetSize))
            {
                throw new SizeExceededException(Account, BackupsetSize, 0);
            }
        }

        public override IWizardStepPresenter GetPresenter()
        {
            var view = new BackupsetStepView();
            Presenter = new BackupsetStepPresenter(this);
            view.Presenter = Presenter;
            return Presenter;
        }

        /// <summary>
        /// Called by the tree when the chosen files or folders change.
        /// </summary>
        public void SelectionChanged()
        {
            OnPropertyChanged(nameof(IsValid));
        }
    }
}
