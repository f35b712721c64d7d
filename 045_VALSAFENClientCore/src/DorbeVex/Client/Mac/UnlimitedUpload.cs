using VALSAFEN.Client.Core.Engine;
using VALSAFEN.Client.Core.Engine.Events;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using System;

namespace DorbeVex.Client.Mac
{
    /// <summary>
    /// Listener whose handlers all do nothing, so attaching it lets file events be raised without
    /// any side effect or state change.
    /// </summary>
    public class UnlimitedUpload : IFileEventListener, IFileErrorListener
    {
        #region IFileEventListener Members

        void IFileEventListener.OnSkipped(string path)
        {
        }

        void IFileEventListener.OnUnchanged(IProtectRecord record)
        {
        }

        void IFileEventListener.OnProtected(IProtectRecord record)
        {
        }

        #endregion

        #region IFileErrorListener Members

        /// <summary>
        /// Failures are dropped here, so an error reported to this listener is neither logged nor
        /// rethrown.
        /// </summary>
        void IFileErrorListener.OnFailed(string path, Exception exception)
        {
        }

        #endregion

        #region IFileEventListener Members


        /// <summary>
        /// Progress updates are discarded, so nothing about transfer progress is shown or kept.
        /// </summary>
        void IFileEventListener.OnProgress(IProgressItem item)
        {
        }

        void IFileEventListener.OnHashCalculated(IProtectRecord record)
        {
        }

        #endregion
    }
}
