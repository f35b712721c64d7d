/*
 * Checks the backup-set wizard step when it is submitted. A low cache-space warning is only shown
 * and does not stop submission. The scanner settings are then saved and the MFA check runs.
 * Finally the combined backup size is checked against the account's limit, and exceeding it
 * throws, which aborts the step.
 */
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Domain;
using DorbeVex.Client.Library.Exceptions;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.Wizards;
using DorbeVex.Client.Library.Wizards.Steps;
using System.IO;

namespace VALSAFEN.Build.Generic
{
    public class BackupsetStepGeneric : BackupsetStep
    {
        public override void Submit()
        {
            var context = StepContext;
            if (FrmLowCacheSpaceWarning.LowCache(context.Account.CacheLevel, context.BackupsetSize, Path.GetPathRoot(Account.Settings.FolderCache)))
            {
                Presenter.ShowCacheSpaceWarning(context.Account, context.BackupsetSize);
            }
            context.ScannerRepository.Save(context.Scanner.SmartScannerSettings);
            Account.CheckMfaStateAndTerminate(true);
            var currentSize = BackupsetSize;
            // Adds the sizes of the account's other backup sets. For example, 30 here plus 50
            // existing is tested as 80.
            var existingSize = new BackupsetRepository().BackupsetSizeExcept(context.Account.Login, BackupOption.IsOnlineBackup);
            if (!context.Account.CanBackupSize(currentSize + existingSize))
            {
                // Throws only after the scanner settings have already been saved.
                throw new SizeExceededException(Account, currentSize, existingSize);
            }
        }
    }
}
