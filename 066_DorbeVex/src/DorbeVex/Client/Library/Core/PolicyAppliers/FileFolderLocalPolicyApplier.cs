/*
 * Applies the local file-folder retention options that are switched on in the session account's
 * settings. Removing unchanged items and removing deleted items are each checked separately and
 * run independently, each through its own FileFolderRetentionPolicy instance. The reset methods
 * only forward to the matching static resets on FileFolderRetentionPolicy.
 */
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Backup;
using DorbeVex.Client.Library.Core.FileFolderPolicy;
using VALSAFEN.Client.Core.Engines.Backup.FileFolderPolicy;
using DorbeVex.Client.Library.Repositories;

namespace DorbeVex.Client.Library.Core.PolicyAppliers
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

        public static void ApplyPolicy(IBackupSession session, IImageStreamRepository imageStreamRepository, IBackupsetRepository backupsetRepository, ICache cache, ICancellation cancelation)
        {
            if (session.Account.Settings.FileFolderRemoveUnchangedEnabled)
            {
                var policy = new FileFolderRetentionPolicy(session, imageStreamRepository);
                policy.ApplyRemoveUnchangedPolicy(backupsetRepository, cache, cancelation);
            }
            // This check does not depend on the one above: with both options enabled, unchanged
            // items are handled first and deleted items second, each by a fresh policy object, and
            // only the first uses the cache and cancellation.
            if (session.Account.Settings.FileFolderRemoveDeletedEnabled)
            {
                var policy = new FileFolderRetentionPolicy(session, imageStreamRepository);
                policy.ApplyRemoveDeletedPolicy();
            }
        }
    }
}
