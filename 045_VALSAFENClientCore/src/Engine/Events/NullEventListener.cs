/*
 * Listener whose callbacks all do nothing, so code that needs a listener can call one without null
 * checks; FileEnumerator uses it when no listener is set.
 */
using System;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;

namespace VALSAFEN.Client.Core.Engine.Events
{
    internal class NullEventListener : IFileEventListener
    {
        #region Implementation of IFileErrorListener

        public void OnFailed(string path, Exception exception)
        {
        }

        public void OnSkipped(string path)
        {
        }

        #endregion

        #region Implementation of IFileEventListener

        public void OnUnchanged(IProtectRecord record)
        {
        }

        public void OnProtected(IProtectRecord record)
        {
        }

        public void OnProgress(IProgressItem item)
        {
        }

        public void OnHashCalculated(IProtectRecord record)
        {
        }

        #endregion
    }
}
