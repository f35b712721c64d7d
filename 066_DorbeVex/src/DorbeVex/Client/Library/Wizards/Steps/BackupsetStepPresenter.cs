using System;
using System.Linq;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Backup;
using DorbeVex.Client.Library.Exceptions;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Presenters.Core;

namespace DorbeVex.Client.Library.Wizards.Steps
{
    /// <summary>
    /// The backup set step's page: the tree of the account's set (filled from the protect manager
    /// and the scan results) and the size of the chosen set (its excluded items left out), counted
    /// when the page opens and again on each change.
    /// </summary>
    public class BackupsetStepPresenter : WizardStepPresenter<BackupsetStep, IBackupsetStepView>, IBackupsetStepPresenter
    {
        private bool isCalculating;

        public BackupsetStepPresenter(BackupsetStep step) : base(step)
        {
        }

        public Account Account
        {
            get { return Step.Account; }
        }

        public bool IsCalculating
        {
            get { return isCalculating; }
            set { isCalculating = value; OnPropertyChanged(nameof(IsCalculating)); }
        }

        public long BackupsetSize
        {
            get { return Step.StepContext.BackupsetSize; }
            set { Step.StepContext.BackupsetSize = value; OnPropertyChanged(nameof(BackupsetSize)); }
        }

        public IProtectManager ProtectManager
        {
            get { return Step.StepContext.ProtectManager; }
            set { Step.StepContext.ProtectManager = value; OnPropertyChanged(string.Empty); }
        }

        /// <summary>
        /// The view fills its tree once it is attached.
        /// </summary>
        public void FillView()
        {
            SelectionChanged();
            View.FillTree(Account.Login, Step.StepContext.Scanner.SmartScannerSettings);
        }

        /// <summary>
        /// The tree calls this after a file or folder was checked or unchecked.
        /// </summary>
        public void SelectionChanged()
        {
            IsCalculating = true;
            try
            {
                BackupsetSize = ProtectManager.GetFiles().Concat(ProtectManager.GetDirs()).Where(i => !i.IsExcluded).Sum(i => i.Size);
            }
            finally
            {
                IsCalculating = false;
            }
            Step.SelectionChanged();
            OnPropertyChanged(nameof(IsValid));
        }

        public void ShowCacheSpaceWarning(Account account, long backupsetSize)
        {
            View.ShowCacheSpaceWarning(account, backupsetSize);
        }

        public override bool HandleException(Exception exception)
        {
            var sizeExceeded = exception as SizeExceededException;
            if (sizeExceeded == null) return false;
            View.ShowDialogSizeExceeded(sizeExceeded.Account, sizeExceeded.BackupsetSize, sizeExceeded.ExistingSize);
            return true;
        }
    }
}
