using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;

namespace VALSAFEN.Client.Core.Engine.Events
{
    /// <summary>
    /// Outcome callbacks for each file. Every listener also receives failures.
    /// </summary>
    public interface IFileEventListener: IFileErrorListener
    {
        void OnSkipped(string path);
        void OnUnchanged(IProtectRecord record);
        void OnProtected(IProtectRecord record);
        void OnProgress(IProgressItem item);
        void OnHashCalculated(IProtectRecord record);
    }

    public interface IFileErrorListener
    {
        /// <summary>
        /// Reports the failing path and the exception behind it.
        /// </summary>
        void OnFailed(string path, System.Exception exception);
    }

    /// <summary>
    /// Subscription list for file listeners. UnsubscribeAll removes every one of them.
    /// </summary>
    public interface IFileEvents
    {
        void Subscribe(IFileEventListener listener);
        void Unsubscribe(IFileEventListener listener);
        void UnsubscribeAll();
    }
}
