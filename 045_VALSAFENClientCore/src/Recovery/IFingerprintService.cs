using System.Security;
using System.Threading;
using VALSAFEN.Client.Core.Engines.Recovery;

namespace VALSAFEN.Client.Core.Recovery
{
    public interface IRecoveryProcessor
    {
        /// <summary>
        /// enckey is a SecureString, so the key does not stay readable in ordinary managed memory.
        /// </summary>
        void RecoverFile(SecureString enckey, RecoveryDownloadInfo recoveryInfo,
                         CancellationToken cancellationToken,
                         IOverrideFileResolver resolver,
                         IRecoveryProgress progressHandler);
    }
}
