using System.Windows.Forms;
using VALSAFEN.Client.Core.Engines.Backup;
using DorbeVex.Client.Library.UI;
using Global = VALSAFEN.Client.Core.Global;

namespace DorbeVex.Client.Library.Core.Backup.FileSystem
{
    /// <summary>
    /// The protect manager of the client's windows (ProtectManagerFactoryUi): when sizes on network
    /// folders cannot be calculated it asks the user, over the control that shows the backup set
    /// (OwnerForm), whether to retry, as FileSystemCacheCalcUi does.
    /// </summary>
    public class ProtectManagerUi : ProtectManagerBase
    {
        public IWin32Window OwnerForm { get; set; }

        protected override bool IsNeedRetry()
        {
            var result = ElriVia.Show(OwnerForm,
                Properties.Resources.CouldNotCalculateBackupSetOnNetworkFolders,
                Global.RebrandingHolder.ApplicationCaptionBranded, ElriViaButtons.RetryIgnore,
                MessageBoxIcon.Exclamation);

            return result == DialogResult.Retry;
        }
    }
}
