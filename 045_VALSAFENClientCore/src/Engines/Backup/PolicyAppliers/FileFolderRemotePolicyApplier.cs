using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Contracts.Pelnotia.BackupPolicy;

namespace VALSAFEN.Client.Core.Engines.Backup.PolicyAppliers
{
    /// <summary>
    /// Takes the account's file and folder policy from the remote service into the smart scanner
    /// settings that the backup reads, and keeps the policy's hash once the backup is over.
    /// </summary>
    public class FileFolderRemotePolicyApplier : RemotePolicyApplierBase
    {
        private AccountBackupPolicyInfo _policy;

        public FileFolderRemotePolicyApplier(IBackupSession session) : base(session)
        {
        }

        public FileFolderRemotePolicyApplier(Account account) : base(account)
        {
        }

        public static FileFolderRemotePolicyApplier Create(Account account) => new FileFolderRemotePolicyApplier(account);

        /// <summary>
        /// Returns the policy that was applied, or null when the account has none or the request failed.
        /// </summary>
        public AccountBackupPolicyInfo RequestAndApplyRemotePolicy(OsUserInfo osUserInfo = null)
        {
            _policy = RequestRemotePolicy()?.AccountBackupPolicyInfo;
            if (_policy == null)
            {
                return null;
            }

            var repository = new ScanSettingsRepository(Account, DB.DB.Config());
            var settings = osUserInfo?.PersonalFolders != null ? repository.New(osUserInfo.PersonalFolders) : repository.New();
            settings.ScanAll = _policy.ScannerMode == BackupPolicyScannerMode.ScanAll;
            settings.ScanJustPersonal = _policy.ScannerMode == BackupPolicyScannerMode.ScanPersonal;
            settings.DoNotScan = _policy.ScannerMode == BackupPolicyScannerMode.DontScan;

            // Accumulators come in the order documents, images, music, videos, custom.
            var accumulators = settings.Accumulators();
            accumulators[0].Enabled = _policy.BackupDocuments;
            accumulators[1].Enabled = _policy.BackupImages;
            accumulators[2].Enabled = _policy.BackupMusic;
            accumulators[3].Enabled = _policy.BackupVideo;
            accumulators[4].Enabled = _policy.BackupCustom;
            settings.CustomFileTypesString = _policy.CustomFileTypes;
            settings.ExcludeFileTypesString = _policy.ExcludeFileTypes;
            repository.Save(settings);

            return _policy;
        }

        public void SaveHashOfRemotePolicy()
        {
            if (_policy != null)
            {
                LiveProtectRemotePolicyTools.SaveHash(Account.Login, LiveProtectRemotePolicyTools.ComputerHash(_policy));
            }
        }
    }
}
