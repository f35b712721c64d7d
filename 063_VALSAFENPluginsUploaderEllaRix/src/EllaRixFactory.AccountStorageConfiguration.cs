using VALSAFEN.Contracts.Pelnotia.UserAccount;
using VALSAFEN.Client.Core;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Core.Backup;

namespace VALSAFEN.Plugins.Uploader.EllaRix
{
    /// <summary>
    /// Registers the EVSATO uploader under the name "EVSATO" and builds one EllaRix per backup session.
    /// </summary>
    public class EllaRixFactory : ICloudFactory
    {
        public string Name => "EVSATO";

        public bool DebugOnly => false;

        public ICloud Create(IBackupSession session, IMetaDataCloud metaDataCloud, AccountStorageConfiguration storageConfiguration, ICancellation cancellation = null)
            => new EllaRix(session, metaDataCloud, storageConfiguration, cancellation);
    }
}
