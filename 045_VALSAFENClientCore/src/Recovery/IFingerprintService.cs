using System.Security;
using System.Threading;

namespace VALSAFEN.Client.Core.Recovery
{
    /// <summary>
    /// Asks what to do when a file being recovered already exists.
    /// </summary>
    public interface IOverrideFileResolver
    {
        OverrideAction ResolveFileAction(string fileName);
    }

    /// <summary>
    /// Cancel stops the whole recovery. Skip leaves only this file untouched.
    /// </summary>
    public enum OverrideAction
    {
        Override,
        Skip,
        KeepBoth,
        Cancel
    }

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
