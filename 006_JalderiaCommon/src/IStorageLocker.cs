using System;

namespace Jalderia.Common
{
    /// <summary>
    /// Reserves exclusive access to storage location. When object is garbage collected
    /// or method Dispose is called the storage lock is removed releasing privilege
    /// to operate with locked storage.
    /// </summary>
    public interface IStorageLocker : IDisposable
    {
        /// <summary>
        /// Raised on dispose, so watchers learn when the lock is gone.
        /// </summary>
        event EventHandler Disposed;

        /// <summary>
        /// The name is used as written.
        /// </summary>
        bool IsAviable { get; }

        /// <summary>
        /// Call this before relying on exclusive access.
        /// </summary>
        void TakeLock();
    }
}
