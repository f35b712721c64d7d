/*
 * Runs the file-folder retention passes that the account's settings enable, and forwards static
 * resets of those passes.
 */
using VALSAFEN.Client.Core.Engines.Backup.Caching;
using VALSAFEN.Client.Core.Engines.Backup.FileFolderPolicy;
using VALSAFEN.Client.Core.DB.Repositories;

namespace VALSAFEN.Client.Core.Engines.Backup.PolicyAppliers
{
    public static class FileFolderLocalPolicyApplier
    {
        public static void ResetRemoveUnchangedPolicy()
        {
            FileFolderRetentionPolicy.ResetRemoveUnchangedPolicy();
        }

        public static void ResetRemoveDeletedPolicy()
        {
            FileFolderRetentionPolicy.ResetRemoveDeletedPolicy();
        }

        /// <summary>
        /// The two passes are independent. Remove-unchanged runs first, using the backupset
        /// repository, cache and cancellation. Remove-deleted then runs on a fresh
        /// FileFolderRetentionPolicy. With both settings off, nothing happens.
        /// </summary>
        public static void ApplyPolicy(IBackupSession session, IImageStreamRepository imageStreamRepository, IBackupsetRepository backupsetRepository, ICache cache, ICancellation cancelation)
        {
            if (session.Account.Settings.FileFolderRemoveUnchangedEnabled)
            {
                var retentionPolicy = new FileFolderRetentionPolicy(session, imageStreamRepository);
                retentionPolicy.ApplyRemoveUnchangedPolicy(backupsetRepository, cache, cancelation);
            }
            if (session.Account.Settings.FileFolderRemoveDeletedEnabled)
            {
                var retentionPolicy = new FileFolderRetentionPolicy(session, imageStreamRepository);
                retentionPolicy.ApplyRemoveDeletedPolicy();
            }
        }
    }
}
