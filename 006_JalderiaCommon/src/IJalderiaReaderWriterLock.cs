/*
 * Declares a disposable reader-writer lock. Its acquire calls take a timeout as either a TimeSpan
 * or milliseconds, and it has separate reader and writer releases plus a general ReleaseLock.
 */
using System;
using Jalderia.Common.Security;

namespace Jalderia.Common
{
    public interface IJalderiaReaderWriterLock : IDisposable
    {
        #region ReaderLock

        [AllowedRole(Permission.ReadOnly)]
        void AcquireReaderLock(TimeSpan timeout);
        /// <summary>
        /// Only the reader-side members carry the ReadOnly role; the writer acquire and release
        /// members have no attribute.
        /// </summary>
        void AcquireWriterLock(TimeSpan timeout);

        [AllowedRole(Permission.ReadOnly)]
        void AcquireReaderLock(int millisecondsTimeout);
        void AcquireWriterLock(int millisecondsTimeout);

        void ReleaseLock();

        [AllowedRole(Permission.ReadOnly)]
        void ReleaseReaderLock();
        void ReleaseWriterLock();

        #endregion //ReaderLock
    }
}
