using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Backup;
using DorbeVex.Library.FileSystem.SmartScanner;

namespace DorbeVex.Client.Library.Wizards
{
    /// <summary>
    /// What the file backup-set steps (scanner, backup set, scheduler) share: the account, its
    /// smart scanner with the repository its settings are saved in, and the chosen set with its
    /// size.
    /// </summary>
    public interface IBackupsetContext : WizardContext
    {
        Account Account { get; }

        ScanSettingsRepository ScannerRepository { get; }

        SmartScanner Scanner { get; }

        IProtectManager ProtectManager { get; set; }

        long BackupsetSize { get; set; }
    }
}
