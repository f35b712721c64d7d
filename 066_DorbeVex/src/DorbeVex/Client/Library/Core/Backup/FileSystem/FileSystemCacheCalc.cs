/*
 * A UI variant of the file-system cache calculation: the factory creates FileSystemCacheCalcUi,
 * whose IsNeedRetry shows a Retry/Ignore dialog about calculating a backup set on network folders.
 */
using System.Windows.Forms;
using VALSAFEN.Client.Core.Engines.Backup.FileSystem;
using DorbeVex.Client.Library.UI;
using Global = VALSAFEN.Client.Core.Global;

namespace DorbeVex.Client.Library.Core.Backup.FileSystem
{
    public class FileSystemCacheCalcFactoryUi : IFileSystemCacheCalcFactory
    {
        public IFileSystemCacheCalc Create()
        {
            return new FileSystemCacheCalcUi();
        }
    }

    public class FileSystemCacheCalcUi : FileSystemCacheCalcBase
    {
        protected override bool IsNeedRetry()
        {
            // When ProtectManager is not a ProtectManagerUi, null is passed as the dialog owner.
            var protecManagerUi = ProtectManager as ProtectManagerUi;
            var result = ElriVia.Show(protecManagerUi?.OwnerForm,
                Properties.Resources.CouldNotCalculateBackupSetOnNetworkFolders,
                Global.RebrandingHolder.ApplicationCaptionBranded, ElriViaButtons.RetryIgnore,
                MessageBoxIcon.Exclamation);

            // Any result other than Retry, including Ignore, means no retry.
            return result == DialogResult.Retry;
        }
    }
}
